// The tabs of the story form, in the order of FormStory.formTabs.
public enum Tab
{
    SELECT_OWN_HERO = 0,
    SELECT_ENEMY = 1,
    HERO_INTRO = 2
}
