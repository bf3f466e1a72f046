/*
 * Drives a built duel through Host time steps and checks four things: the camera shake a hit
 * gives, a pooled hit effect that plays a sound and a shake and then switches off, drifting clouds
 * and pieces that follow a character, and the pause menu's leaf and grass toggles. Each test calls
 * Start, which builds the duel, turns the boss's auto play off and sets the hero's crit rate to
 * zero. Start then idles both fighters and runs half a second before any check. Timing checks
 * count frames at 60 per second, as the cloud's 2/60 step shows.
 */
using UnityEngine;
using Xunit;

// The duel's camera shake, stage pieces and the small components its effect prefabs carry: Goku against Hulk, the boss's AI off.
public class StageTests
{
    /// <summary>
    /// The duel built by Start; each test reaches both characters and their parts through it.
    /// </summary>
    GameManager gm;

    /// <summary>
    /// Called by hand at the top of each test, not by Unity, because the test class is not a
    /// component.
    /// </summary>
    void Start()
    {
        gm = Duel.Build("Goku", "Hulk", "Map1", false, 0);
        Duel.WarmUp();
        gm.OnAuto2Clicked(false);
        // Zero crit rate keeps the first hit a normal one, so its shake is the light 0.1.
        gm.char0.critRate = 0;
        Duel.Idle();
        Host.Run(0.5f);
    }

    [Fact]
    public void HitsShakeTheCameraByTheirWeightWhenOnScreen()
    {
        Start();
        BaseCharacter a = gm.char0, b = gm.char1;
        // Puts the boss 0.9 units ahead on the ground, within reach of the hero's melee attack.
        b.TeleportTo(new Vector2(a.transform.position.x + 0.9f, GameManager.height0));
        Host.Run(0.1f);
        a.Attack();
        a.bce.OnAttack(0);
        // Steps at most 30 frames, half a second at 60 per second, until the first melee hit
        // lands.
        for (int i = 0; i < 30 && a.totalMeleeHits == 0; i++)
        {
            Host.Step();
        }
        var cf = CameraFollow.instance;
        Assert.Equal(0.1f, cf.shakeAmount);
        Host.Run(0.1f);
        float y = cf.transform.position.y;
        Assert.NotEqual(GameManager.height0, y); // the hit's zoom put it at the hit, the shake moved it
        Host.Run(0.1f);
        Assert.Equal(y, cf.transform.position.y); // the shake is over, the hit's zoom holds

        AttackBox ab = a.attackBoxes[0];
        // Twenty units right of the camera the box is off screen, so its shake is ignored and the
        // timer stays at zero or below.
        ab.transform.position = cf.transform.position + Vector3.right * 20;
        ab.Shake(true);
        Assert.True(cf.currentShakeTimer <= 0);
        ab.transform.position = cf.transform.position;
        ab.Shake(true); // a critical normal hit shakes as a heavy one
        // A heavy shake has strength 0.35 and lasts 0.15 seconds.
        Assert.Equal(0.35f, cf.shakeAmount);
        Assert.Equal(0.15f, cf.currentShakeTimer);
    }

    // A hit effect as the effect prefabs hold it: switches itself off, plays a sound where it is after a delay
    // (fading when switched off), shakes the camera after a delay, rewinds its own sound when switched off.
    static GameObject Effect()
    {
        // The template sits under an inactive holder so its own components never run. The effect
        // that plays is the attack box's goHit, made from it.
        var holder = new GameObject("Effects");
        holder.SetActive(false);
        var fx = new GameObject("Spark");
        fx.transform.SetParent(holder.transform, false);
        fx.AddComponent<AutoDisable>().lifeTime = 0.3f;
        var aa = fx.AddComponent<AutoAudio>();
        aa.clips = new[] { new AudioClip { name = "spark0" }, new AudioClip { name = "spark1" } };
        aa.delay = 0.1f;
        aa.syncPos = aa.useFadeOut = true;
        aa.volume = 0.8f;
        var shake = fx.AddComponent<AutoShakeCam>();
        shake.shakeDelay = 0.2f;
        shake.shakePwr = 0.5f;
        var sound = new GameObject("Sound");
        sound.transform.SetParent(fx.transform, false);
        // This child's AudioSource stands for the sound the prefab plays on awake, which
        // AutoResetAudio rewinds when the effect switches off.
        sound.AddComponent<AudioSource>().clip = new AudioClip();
        fx.AddComponent<AutoResetAudio>();
        return fx;
    }

    [Fact]
    public void PooledHitEffectSoundsShakesSwitchesOffAndIsReused()
    {
        Start();
        AttackBox ab = gm.char0.attackBoxes[0];
        ab.prefabHit = Effect();
        var cf = CameraFollow.instance;
        Vector3 at = gm.char0.transform.position + Vector3.up;
        // The first floor hit puts the effect into use, and goHit keeps it for reuse.
        ab.OnHitFloor(false, at);
        GameObject fx = ab.goHit;
        var aa = fx.GetComponent<AutoAudio>();
        AudioSource own = fx.GetComponentInChildren<AudioSource>();
        own.Play(); // as it plays on awake
        // At 0.15 seconds the 0.1 delay has passed. AutoAudio's source plays one of the two clips
        // at the hit point with volume 0.8, and the effect's 0.2 shake has not come yet.
        Host.Run(0.15f);
        AudioSource src = aa.src;
        Assert.True(src.isPlaying);
        Assert.Contains(src.clip, aa.clips);
        Assert.Equal(at, src.transform.position);
        Assert.Equal(0.8f, src.volume);
        Assert.Equal(0.1f, cf.shakeAmount); // the hit's own
        // At 0.25 seconds the shake delay has passed, so the effect's power of 0.5 replaces the
        // hit's 0.1.
        Host.Run(0.1f);
        Assert.Equal(0.5f, cf.shakeAmount); // the effect's, after its delay

        // At 0.45 seconds the 0.3 lifetime is over: the effect is off, its source fades below half
        // volume and its own sound is rewound.
        Host.Run(0.2f);
        Assert.False(fx.activeSelf);
        Assert.True(src.volume < 0.5f);
        Assert.True(own.time < 0.2f);
        GameObject srcObject = src.gameObject;
        Host.Run(0.8f); // the clip is over
        // Once the clip ends, the separate source object is destroyed, which Unity's overloaded ==
        // reports as null.
        Assert.True(srcObject == null);

        // A second hit reuses the same object, plays the sound again and switches off within its
        // 0.3 lifetime.
        ab.OnHitFloor(false, at);
        Assert.Same(fx, ab.goHit);
        Host.Run(0.15f);
        Assert.True(aa.src.isPlaying);
        Host.Run(0.3f);
        Assert.False(fx.activeSelf);
    }

    [Fact]
    public void CloudsDriftAndWrapOutsideHitsAndAttachedPiecesFollowTheirTarget()
    {
        Start();
        // The cloud moves left at moveSpeed: 0.5 seconds at 2 units per second takes x from 0 to
        // -1.
        var cloud = Wiring.Make<FloatingCloud>("Cloud", EnvironmentManager.instance.transform);
        cloud.moveSpeed = 2;
        cloud.transform.position = new Vector3(0, 5, 1);
        cloud.gameObject.SetActive(true);
        Host.Run(0.5f);
        Assert.Equal(-1f, cloud.transform.position.x, 1);
        // Past the left edge (half the map width plus one) the cloud reappears at the right edge
        // and keeps moving, so after one frame it is at edge - 2/60.
        float edge = GameManager.mapWidth / 2f + 1;
        cloud.transform.position = new Vector3(-edge - 0.1f, 5, 1);
        Host.Step();
        Assert.Equal(edge - 2f / 60f, cloud.transform.position.x, 3);
        // While the camera's hit effect is on, the cloud is expected to hold still for the 0.2
        // seconds checked.
        CameraFollow.instance.OnHit(gm.char1.transform.position);
        float x = cloud.transform.position.x;
        Host.Run(0.2f);
        Assert.Equal(x, cloud.transform.position.x);

        Transform anim = gm.char1.animator.transform;
        // Aura copies only the target's position, not its 30 degree turn. Bone keeps its starting
        // world offset of one unit up, unrotated, and takes the rotation too.
        var aura = Wiring.Make<AttachTransform>("Aura");
        aura.target = anim;
        aura.position = true;
        var bone = Wiring.Make<StickToBone>("Bone");
        bone.transform.position = anim.position + Vector3.up;
        bone.target = anim;
        aura.gameObject.SetActive(true);
        bone.gameObject.SetActive(true);
        gm.char1.TeleportTo(new Vector2(3, GameManager.height0));
        anim.rotation = Quaternion.Euler(0, 0, 30);
        Host.Step();
        Assert.Equal(anim.position, aura.transform.position);
        Assert.Equal(Quaternion.identity, aura.transform.rotation);
        Assert.True(Vector3.Distance(anim.position + Vector3.up, bone.transform.position) < 1e-4f);
        Assert.Equal(anim.rotation, bone.transform.rotation);
    }

    [Fact]
    public void PauseMenuTogglesApplyLeafAndGrassSettingsToTheMap()
    {
        // The saved settings are leaf off and grass on, set before Start so the map is built with
        // them.
        ConfigManager.SETTING_Leaf = false;
        ConfigManager.SETTING_Grass = true;
        Start();
        var menu = Wiring.Wire(Wiring.Make<PauseMenu>(), 1);
        menu.tLeaf.isOn = menu.tGrass.isOn = true; // as the scene holds them
        menu.tLeaf.onValueChanged.AddListener(gm.OnChange_SettingLeaf);
        menu.tGrass.onValueChanged.AddListener(gm.OnChange_SettingGrass);
        var env = EnvironmentManager.instance;
        // Activating the menu should set the toggles from the saved settings, and the listeners
        // should apply them: the leaf effect is hidden and the grass stays shown.
        menu.gameObject.SetActive(true);
        Assert.False(env.effectLeaf.gameObject.activeSelf);
        Assert.True(env.grassContainer.gameObject.activeSelf);

        // Switching a toggle both changes the map and writes the setting back.
        menu.tGrass.isOn = false;
        Assert.False(env.grassContainer.gameObject.activeSelf);
        Assert.False(ConfigManager.SETTING_Grass);
    }
}
