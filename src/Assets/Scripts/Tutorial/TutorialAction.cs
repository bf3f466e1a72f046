// What the player must do to end a tutorial dialog; the names are the "action" values of the tutorial config.
public enum TutorialAction
{
    None,
    MoveBackward,
    MoveForward,
    MoveUp,
    MoveDown,
    SelectSkill1,
    FireSkill1Quick,
    FireSkill1Full,
    SelectSkill2,
    FireSkill2Full,
    Hit3Times,
    SelectSkill3,
    FireSkill3Full,
    UseShield,
    UseFocus,
    UseBlock,
    ApproachMelee,
    AttackMelee,
    ApproachHeavy,
    UseHeavy
}
