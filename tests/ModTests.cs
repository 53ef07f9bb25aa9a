/*
 * Checks the mod against the stubbed game: shared setup runs the example host once, then each test
 * builds bare objects and drives them through the stub player loop. Before Game.Start, the static
 * constructor puts one known sound category and one known unit into the mod's content so asserts
 * can look for exactly those objects. The bundle, services, content database and player loop are
 * static and shared, so a frame run by one test also steps behaviours left by others.
 */
using System;
using System.IO;
using System.Linq;
using DM;
using Landfall.TABS;
using RemovedContentMod;
using TMPro;
using UFoxLib;
using UnityEngine;
using Xunit;

public class ModTests
{
    static readonly SoundBankCategory modSounds = new SoundBankCategory();
    static readonly UnitBlueprint modUnit = new UnitBlueprint { Entity = { GUID = new DatabaseID(1000) } };

    static ModTests()
    {
        // Single throws unless the bundle holds exactly one sound bank.
        RemovedContentModManager.removedContentMod.LoadAllAssets<SoundBank>().Single().Categories = new[] { modSounds };
        Asset<ObletixModAssetDatabase>("RemovedContentDatabase").Units.Add(modUnit);
        Game.Start();
    }

    static T Asset<T>(string name) => RemovedContentModManager.removedContentMod.LoadAsset<GameObject>(name).GetComponent<T>();

    static T Add<T>(string name, Component parent = null) where T : Component
    {
        var gameObject = new GameObject(name);
        // A null parent leaves the object at the root.
        gameObject.transform.SetParent(parent?.transform);
        return gameObject.AddComponent<T>();
    }

    [Fact]
    public void PluginLoadStartsTheManager() => Assert.NotEmpty(Asset<UnitSpawner>("E_RandomPirateSpawner").units);

    [Fact]
    public void ManagerStartAppendsModSoundsOnTheGameMixerGroup()
    {
        var gameBank = ServiceLocator.GetService<SoundPlayer>().soundBank;
        var group = gameBank.Categories[0].categoryMixerGroup;
        // The game bank must end up as its first category followed by modSounds, with the mod
        // category and the magnet rock's audio source both on the game's mixer group.
        Assert.Equal(new[] { gameBank.Categories[0], modSounds }, gameBank.Categories);
        Assert.Same(group, modSounds.categoryMixerGroup);
        Assert.Same(group, Asset<AudioSource>("B_MagnetRock").outputAudioMixerGroup);
    }

    [Fact]
    public void ContentLoadFillsThePirateSpawnerAndAddsTheModUnits()
    {
        var database = ContentDatabase.Instance();
        var pirates = database.GetAllFactions().Single(f => f.Entity.Name == "FACTION_PIRATE").Units.Select(u => u.Entity.Name);
        var secrets = new[] { "UNIT_SECRET_BLACKBEARD", "UNIT_SECRET_THROWER_CLAM", "UNIT_SECRET_BOMBONASTICK", "UNIT_SECRET_BOMBCANNON" };
        // Expected order: the pirate faction's three units, then the four secret units in reverse
        // of the order Game.Start registers them.
        Assert.Equal(pirates.Concat(secrets), Asset<UnitSpawner>("E_RandomPirateSpawner").units.Select(u => u.Entity.Name));
        Assert.Contains(modUnit, database.GetAllUnitBlueprints());
    }

    [Fact]
    public void ChatBubbleShowsALineOfItsTypeOrOnlyLogs()
    {
        var bubbles = new[] { "Self", "Target", "Mute" }.Select(name => Add<ChatBubbleObject>(name)).ToArray();
        foreach (var bubble in bubbles) (bubble.messagesSelf, bubble.messagesTarg) = (new[] { "Blink!" }, new[] { "Huh?" });
        // Bubbles keep the default type, which shows messagesSelf, except bubble 1, which is set
        // to show messagesTarg.
        bubbles[1].m_messageType = ChatBubbleObject.MessageType.Target;
        // The third bubble gets no text component and is expected only to log a line starting with
        // its name.
        var texts = bubbles.Take(2).Select(b => b.gameObject.AddComponent<TextMeshPro>()).ToArray();
        var log = new StringWriter();
        Console.SetOut(log);
        PlayerLoop.RunFrame(0.02f);
        Assert.Equal(new[] { "Blink!", "Huh?" }, texts.Select(t => t.text));
        Assert.Contains("Mute NGh HOW", log.ToString());
    }

    [Fact]
    public void MagnetRockCapturesProjectilesOnlyWhenEnabled()
    {
        var rock = Add<MagnetProjectileAffect>("Magnet rock");
        (rock.targetPosition, rock.force, rock.forceMultiplier, rock.m_dragMultiplier) = (rock.transform, 30, 2, 0.5f);
        (rock.m_forceOverTime, rock.m_dragOverTime) = (new AnimationCurve(), new AnimationCurve());
        var move = Add<MoveTransform>("Arrow");
        var team = move.gameObject.AddComponent<TeamHolder>();
        (move.velocity, move.gravity, rock.enabled) = (new Vector3(10, 0, 0), 1, false);
        // While the rock is disabled, DoEffect returns false and leaves gravity, team, speed and
        // tag as they were.
        Assert.False(rock.DoEffect(new HitData(), move.gameObject));
        Assert.Equal((1f, Team.Red, 10f, null), (move.gravity, team.team, move.velocity.x, move.GetComponent<MoveTransformMagnetTag>()));

        rock.enabled = true;
        Assert.True(rock.DoEffect(new HitData(), move.gameObject));
        // A second hit on the same arrow adds no second tag, and the team ends Blue, not switched
        // back to Red.
        Assert.True(rock.DoEffect(new HitData(), move.gameObject));
        Assert.Equal((0f, Team.Blue), (move.gravity, team.team));
        Assert.InRange(move.velocity.x, 0, 9.9f);
        var tag = Assert.Single(move.gameObject.GetComponentsInChildren<MoveTransformMagnetTag>());
        Assert.Equal((rock.transform, 30f, 2f, 0.5f, rock.m_forceOverTime, rock.m_dragOverTime), (tag.m_targetPos, tag.m_force, tag.counterMultiplier, tag.dragMultiplier, tag.forceOverTime, tag.dragOverTime));
    }

    [Fact]
    public void MagnetTagPullsTowardTheTargetAgainstDrag()
    {
        var move = Add<MoveTransform>("Arrow");
        var tag = move.gameObject.AddComponent<MoveTransformMagnetTag>();
        (move.velocity, tag.m_targetPos, tag.m_force, tag.counterMultiplier, tag.dragMultiplier) = (new Vector3(4, 0, 0), new GameObject("Rock").transform, 100, 2, 2);
        tag.m_targetPos.position = new Vector3(0, 10, 0);
        tag.forceOverTime = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        tag.dragOverTime = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 4));
        // forceOverTime(0.5) is 0.5, so the pull is 100 × 0.25 × 0.5 = 12.5 up; dragOverTime(0.25)
        // is 1, so 0.25 × 2 × 1 = 0.5 halves (4, 12.5, 0) to (2, 6.25, 0).
        PlayerLoop.RunFrame(0.25f);
        // pull: 100 * 0.25 * forceOverTime(0.25 * 2) = 12.5 up; then drag: 0.25 * 2 * dragOverTime(0.25) = half.
        Assert.Equal(new Vector3(2, 6.25f, 0), move.velocity);
    }

    [Fact]
    public void BlinkDaggerChattersAndBlinksTheWielderToTheTarget()
    {
        var (wielder, enemy) = (Add<DataHandler>("Wielder"), Add<DataHandler>("Enemy"));
        // Each unit's Unit points back at its own data, and its Rigidbody is its mainRig.
        foreach (var data in new[] { wielder, enemy }) (data.gameObject.AddComponent<Unit>().data, data.mainRig) = (data, data.gameObject.AddComponent<Rigidbody>());
        (wielder.targetData, enemy.transform.position) = (enemy, new Vector3(3, 0, 0));
        var mesh = Add<SkinnedMeshRenderer>("Mesh", wielder);
        mesh.gameObject.tag = "UnitMesh";
        var dagger = Add<BlinkDaggerEnhanced>("Dagger", wielder);
        var weapon = dagger.gameObject.AddComponent<MeleeWeapon>();
        (dagger.blinkPart, dagger.soundPlayer) = (dagger.gameObject.AddComponent<ParticleSystem>(), dagger.gameObject.AddComponent<PlaySoundEffect>());
        // One template serves as both bubbles; the counts below look only under the two units,
        // where copies are expected.
        dagger.addToSelf = dagger.addToTarg = Add<UnitEffectBase>("Chat bubble");
        UnitEffectBase[] Bubbles(params DataHandler[] units) => units.SelectMany(u => u.gameObject.GetComponentsInChildren<UnitEffectBase>()).ToArray();
        PlayerLoop.RunFrame(0.02f);
        Assert.Same(mesh, dagger.blinkPart.shape.skinnedMeshRenderer);

        // With no connectedData on the weapon the hit has no effect: the particles stay off.
        dagger.DoEffect(enemy.mainRig, Vector3.zero);
        Assert.False(dagger.blinkPart.isPlaying);
        weapon.connectedData = wielder;
        dagger.DoEffect(enemy.mainRig, Vector3.zero);
        var bubble = Assert.Single(Bubbles(wielder, enemy));
        Assert.Equal((true, 1, 1, 0), (dagger.blinkPart.isPlaying, dagger.soundPlayer.played, bubble.done, dagger.addToSelf.done));

        // From here on, BubbleTarg adds nothing while the enemy is dead and BubbleSelf nothing
        // while either unit is dead, so one bubble stays and is not pinged.
        enemy.Dead = true;
        dagger.BubbleSelf();
        dagger.BubbleTarg();
        (wielder.Dead, enemy.Dead) = (true, false);
        dagger.BubbleSelf();
        Assert.Equal((1, 0), (Bubbles(wielder, enemy).Length, bubble.pinged));
        // With the enemy alive again, two calls leave one bubble under it, run once and pinged at
        // least once.
        dagger.BubbleTarg();
        dagger.BubbleTarg();
        var targetBubble = Assert.Single(Bubbles(enemy));
        Assert.True(targetBubble.done == 1 && targetBubble.pinged > 0);

        // The blink waits: one 0.02 s frame leaves the wielder at the origin, and a further 0.04 s
        // frame puts it on the enemy at (3, 0, 0).
        PlayerLoop.RunFrame(0.02f);
        Assert.Equal(Vector3.zero, wielder.transform.position);
        PlayerLoop.RunFrame(0.04f);
        Assert.Equal(enemy.transform.position, wielder.transform.position);
    }
}
