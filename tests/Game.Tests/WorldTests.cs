/*
 * Exercises the Town game scene after World.EnterTown, keeping its one registered character, aoi,
 * together with aoi's Animator and the player. Command builds a Call behaviour from an args string
 * and runs its OnStateEnter on a character's Animator, then reads back the Result integer.
 * Commands joined by "$" run in order within that one call. The other tests add structures,
 * spawners, mobs and footprints by hand, send trigger messages and step time with Scenes.Run. They
 * then check Animator parameters such as GoNext, State, LookAt, DamageState and Danger, as well as
 * positions, HP and the tag registries.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests : World
{
    readonly GameScene scene;
    readonly CharacterBase aoi;
    readonly Animator animator;
    readonly Player player;

    public WorldTests()
    {
        scene = EnterTown();
        // Single() requires Town to have exactly one registered character when the test starts.
        aoi = scene.characters.Single();
        animator = aoi.GetComponent<Animator>();
        player = scene.player;
    }

    /// <summary>
    /// Result is set to -1 first so that a query's 1 or 0 can be told apart from a command that
    /// writes nothing; startPlayerDieGaze, for example, returns -1 until the player dies.
    /// </summary>
    int Command(string args, CharacterBase character = null)
    {
        Animator target = (character ?? aoi).GetComponent<Animator>();
        target.SetInteger("Result", -1);
        Behaviour<Call>(("args", args), ("paramName", "Result")).OnStateEnter(target, default, 0);
        return target.GetInteger("Result");
    }

    /// <summary>
    /// The Animator is needed because a collapse sets isDown on it. The structure is only found by
    /// tag lookups after a frame has run, which is why callers step time after adding one.
    /// </summary>
    StructureBase AddStructure(string tag, Vector3 position)
    {
        var go = new GameObject(tag);
        go.transform.SetParent(scene.transform);
        go.transform.position = position;
        go.AddComponent<Animator>();
        StructureBase structure = go.AddComponent<StructureBase>();
        structure.structureTag = tag;
        return structure;
    }

    [Fact]
    public void GameSceneSpawnsThePlayerAndRegistersWhatItHolds()
    {
        Assert.Equal(scene.PlayerSpawnPoint, player.transform.parent);
        Assert.Same(player.mainCamera, scene.mainCamera);
        aoi.characterTag = "guide";
        AddStructure("house", new Vector3(0, 0, 20));
        // Before any frame runs, the new house is not yet in the tag registry; after 0.05 s it is
        // found once, and an unused tag returns nothing.
        Assert.Empty(scene.AskStructureWithTag("house"));
        Scenes.Run(0.05f);
        Assert.Single(scene.AskStructureWithTag("house"));
        Assert.Empty(scene.AskStructureWithTag("tower"));
        // Clearing the returned list does not remove aoi from later lookups.
        scene.AskCharacterWithTag("guide").Clear();
        Assert.Same(aoi, scene.AskCharacterWithTag("guide").Single());
    }

    [Fact]
    public void StructureCollapsesOnceOnATriggerNotFromLayerSix()
    {
        StructureBase structure = AddStructure("house", new Vector3(0, 0, 20));
        structure.breakObject = new GameObject("Rubble");
        structure.HoukaiAudio = new GameObject("HoukaiSE");
        structure.HoukaiAudio.AddComponent<AudioSource>();
        Scenes.Run(0.05f);
        // A trigger from a layer-6 collider is ignored, and isDown stays false.
        var ghost = new GameObject("ghost") { layer = 6 }.AddComponent<BoxCollider>();
        structure.SendMessage("OnTriggerEnter", ghost);
        Assert.False(structure.GetComponent<Animator>().GetBool("isDown"));

        structure.SendMessage("OnTriggerEnter", player.GetComponent<CharacterController>());
        // A second trigger from the player after the collapse does not add a second rubble object.
        structure.SendMessage("OnTriggerEnter", player.GetComponent<CharacterController>());
        Assert.True(structure.GetComponent<Animator>().GetBool("isDown"));
        GameObject[] rubble = scene.transform.GetComponentsInChildren<Transform>().Where(t => t.gameObject.name == "Rubble").Select(t => t.gameObject).ToArray();
        Assert.Single(rubble);
        // The rubble is placed at the structure's z of 20, and one "houkai" one-shot is played on
        // the HoukaiAudio source; the collapsed house also leaves the tag registry.
        Assert.Equal(20, rubble[0].transform.position.z, 3);
        Assert.Equal("houkai", structure.GetComponentsInChildren<AudioSource>().Single().oneShots.Single().name);
        Assert.Empty(scene.AskStructureWithTag("house"));
    }

    /// <summary>
    /// The spawner sits at z 10. Its target is named Villager so that spawned objects can be
    /// counted by name under the scene.
    /// </summary>
    MobSpawner AddSpawner()
    {
        var go = new GameObject("Spawner");
        go.transform.position = new Vector3(0, 0, 10);
        MobSpawner spawner = go.AddComponent<MobSpawner>();
        Scenes.Set(spawner, "SpawnTarget", new GameObject("Villager"));
        return spawner;
    }

    int Villagers() => scene.transform.GetComponentsInChildren<Transform>().Count(t => t.gameObject.name == "Villager");

    [Fact]
    public void SpawnerSpawnsWhenItsTimerRunsOutAndTheWayIsClear()
    {
        AddSpawner();
        // Nothing spawns in the first 0.9 s, one villager appears by 3.9 s, and no second one
        // follows within the next 5 s.
        Scenes.Run(0.9f);
        Assert.Equal(0, Villagers());
        Scenes.Run(3f);
        Assert.Equal(1, Villagers());
        Scenes.Run(5f);
        Assert.Equal(1, Villagers());
    }

    [Fact]
    public void SpawnerWaitsWhileBlockedFarOrFull()
    {
        AddSpawner();
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        // The wall's collider stands 2 units in front of the spawner at height 1 and keeps it from
        // spawning.
        wall.transform.position = new Vector3(0, 1, 12);
        Scenes.Run(3f);
        Assert.Equal(0, Villagers());

        Object.Destroy(wall.gameObject);
        // With the wall removed but spawnLimit at 1, still nothing spawns.
        scene.spawnLimit = 1;
        Scenes.Run(3f);
        Assert.Equal(0, Villagers());

        scene.spawnLimit = 5;
        // With the player 90 units from the spawner, nothing spawns either, even with spawnLimit
        // raised to 5.
        player.transform.position = new Vector3(0, 0, 100);
        Scenes.Run(3f);
        Assert.Equal(0, Villagers());
    }

    [Fact]
    public void QueryCommandsSetTheIntParameterToOneOrZero()
    {
        // The answers to 6 and 4 together place the player between 4 and 6 units from aoi at the
        // start.
        Assert.Equal(1, Command("isNearPlayer(6)"));
        Assert.Equal(0, Command("isNearPlayer(4)"));
        Assert.Equal(0, Command("isPlayerFront()"));
        Assert.Equal(0, Command("isPlayerRight()"));
        player.transform.position = new Vector3(3, 0, 5);
        Assert.Equal(1, Command("isPlayerFront()"));
        Assert.Equal(1, Command("isPlayerRight()"));

        Scenes.Run(0.5f);
        int late = 0;
        // The check still reports 0.4 s as exceeded under the de-DE culture, so "0.4" is read with
        // a dot as the decimal separator whatever the current culture.
        WithCommaDecimals(() => late = Command("checkActionTimer(0.4)"));
        Assert.Equal(1, late);
        // Resetting and checking in the same call gives 0, because the timer starts again from
        // zero.
        Assert.Equal(0, Command("resetActionTimer()$checkActionTimer(0.4)"));

        Assert.Equal(1, Command("writeToCharacterFlags(door,open)$readFromCharacterFlags(door,open)"));
        // Character flags match on both key and value: the same key with another value, or an
        // unknown key, reads 0.
        Assert.Equal(0, Command("readFromCharacterFlags(door,shut)"));
        Assert.Equal(0, Command("readFromCharacterFlags(gate,open)"));
        Assert.Equal(1, Command("writeToFlags(8,true)$readFromFlags(8)"));
        // 0 counts as false for writeToFlags, and the never-written flag 9 also reads 0.
        Assert.Equal(0, Command("writeToFlags(8,0)$readFromFlags(8)"));
        Assert.Equal(0, Command("readFromFlags(9)"));
    }

    [Fact]
    public void FaceAndGoToCommandsTurnTowardTheGoalThenMoveOn()
    {
        player.transform.position = new Vector3(3, 0, 5);
        // Facing turns over several frames: State is 2 and GoNext stays false until the turn ends
        // within 2 s, leaving aoi facing +x.
        Command("faceToPlayer()");
        EngineHost.Frame(0.1f);
        Assert.Equal(2, animator.GetInteger("State"));
        Assert.False(animator.GetBool("GoNext"));
        Scenes.Run(2f);
        Assert.True(animator.GetBool("GoNext"));
        Assert.Equal(1, aoi.transform.forward.x, 1);

        StructureBase house = AddStructure("house", new Vector3(0, 0, -20));
        Scenes.Run(0.05f);
        animator.SetBool("GoNext", false);
        Command("toStructure(house)");
        // toStructure aims aoi's chaser at the house at z -20, and after 4 s aoi faces -z with
        // GoNext set.
        Assert.Same(house.transform, aoi.chaser.target);
        Scenes.Run(4f);
        Assert.True(animator.GetBool("GoNext"));
        Assert.Equal(-1, aoi.transform.forward.z, 1);

        // A character tagged friend at x 30 is registered after one frame; turning toward it ends
        // facing +x.
        CharacterBase friend = Scenes.BuildCharacter<CharacterBase>(scene.transform, "bob", new Vector3(30, 0, 5));
        friend.characterTag = "friend";
        Scenes.Run(0.05f);
        animator.SetBool("GoNext", false);
        Command("toCharacter(friend)");
        Scenes.Run(4f);
        Assert.True(animator.GetBool("GoNext"));
        Assert.Equal(1, aoi.transform.forward.x, 1);
    }

    [Fact]
    public void WalkAndChaseCommandsEndWithGoNext()
    {
        AddStructure("house", new Vector3(0, 0, 30));
        Scenes.Run(0.05f);
        // The house is already within the minimum distance of 30, so startWalk ends at once:
        // GoNext is true and State returns to 0.
        Command("toStructure(house)$setWalkMinDistance(30)$startWalk()");
        Scenes.Run(0.1f);
        Assert.True(animator.GetBool("GoNext"));
        Assert.Equal(0, animator.GetInteger("State"));

        animator.SetBool("GoNext", false);
        // With a minimum of 1, aoi keeps walking in State 1 until walkQuit sets GoNext.
        Command("setWalkMinDistance(1)$startWalk()");
        Scenes.Run(0.5f);
        Assert.Equal(1, animator.GetInteger("State"));
        Assert.False(animator.GetBool("GoNext"));
        Command("walkQuit()");
        Assert.True(animator.GetBool("GoNext"));

        animator.SetBool("GoNext", false);
        // chasePlayer targets the player's transform and only sets GoNext once the chase ends,
        // some time between 0.5 s and 4.5 s.
        Command("chasePlayer(1)");
        Assert.Same(player.transform, aoi.chaser.target);
        Scenes.Run(0.5f);
        Assert.False(animator.GetBool("GoNext"));
        Scenes.Run(4f);
        Assert.True(animator.GetBool("GoNext"));
    }

    [Fact]
    public void LookAndShowCommandsAndPlayerSettings()
    {
        Command("LookPlayer()");
        Scenes.Run(0.05f);
        Assert.True(animator.GetBool("LookAt"));
        // While LookAt is on, the chaser is lifted to the player's camera height.
        Assert.Equal(player.mainCamera.transform.position.y, aoi.chaser.transform.position.y, 3);
        // LookPlayerEnd clears both LookAt and the chaser target, and objectHide(0) deactivates
        // OnOffObjects[0].
        Command("LookPlayerEnd()$objectHide(0)");
        Assert.False(animator.GetBool("LookAt"));
        Assert.Null(aoi.chaser.target);
        Assert.False(aoi.OnOffObjects[0].activeSelf);
        Command("objectShow(0)");
        Assert.True(aoi.OnOffObjects[0].activeSelf);

        // addImmortalToPlayer(false) makes the player immortal and sets canRespawn to false, while
        // the other settings go straight to PlayerMovement and the camera's far clip plane.
        Command("addImmortalToPlayer(false)$setPlayerSpeed(3)$setPlayerJumpPower(5)$setCameraDistance(50)$setPlayerScale(2,1)");
        Assert.True(player.immortal);
        Assert.False(player.canRespawn);
        Assert.Equal(3, player.GetComponent<PlayerMovement>().speed);
        Assert.Equal(5, player.GetComponent<PlayerMovement>().jumpHeight);
        Assert.Equal(50, player.mainCamera.farClipPlane);
        Scenes.Run(0.5f);
        // setPlayerScale(2,1) grows the player from 1 toward 2 over about 1 s: near halfway (about
        // 1.5) at 0.5 s, and exactly 2 by 1.1 s.
        Assert.InRange(player.transform.localScale.x, 1.3f, 1.7f);
        Scenes.Run(0.6f);
        Assert.Equal(2, player.transform.localScale.x);

        Assert.Equal(-1, Command("startPlayerDieGaze()"));
        // The die-gaze command only writes Result 1 once the player's HP reaches 0 and a frame
        // runs.
        player.HP = 0;
        Scenes.Run(0.05f);
        Assert.Equal(1, animator.GetInteger("Result"));

        // With false the scene change has no fade, so Forest is active within 0.05 s.
        Command("sceneChange(104202,false)");
        Scenes.Run(0.05f);
        Assert.Equal("Forest", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DamageIsIgnoredWhenDeadOrInvincibleAndCancelsTheRunningAction()
    {
        // aoi starts with 10 HP, so a hit of 3 leaves 7; during the 0.5 s of invincibility a
        // second hit changes nothing.
        aoi.AddDamage(3, Vector3.zero);
        Assert.Equal(7, aoi.HP);
        Command("setInvincibleTime(0.5)");
        aoi.AddDamage(3, Vector3.zero);
        Assert.Equal(7, aoi.HP);
        Scenes.Run(0.6f);

        AddStructure("house", new Vector3(0, 0, 40));
        Scenes.Run(0.05f);
        Command("toStructure(house)");
        Scenes.Run(0.05f);
        animator.SetBool("GoNext", false);
        Command("startWalk()");
        Scenes.Run(0.5f);
        Assert.False(animator.GetBool("GoNext"));
        // A hit during the walk sets GoNext, ending the running action, and still takes off 3 HP,
        // leaving 4.
        aoi.AddDamage(3, Vector3.zero);
        Assert.True(animator.GetBool("GoNext"));
        Assert.Equal(4, aoi.HP);
        aoi.HP = 0;
        // Damage at 0 HP is ignored, so HP never goes below 0.
        aoi.AddDamage(3, Vector3.zero);
        Assert.Equal(0, aoi.HP);
    }

    [Fact]
    public void MobsTakeHitsFromBehindOrFallsHarder()
    {
        MobCharacters mob = AddMob(new Vector3(0, 0, 3));
        Scenes.Run(0.05f);
        Animator mobAnimator = mob.GetComponent<Animator>();
        // A hit from -z gives DamageState 1 and one from +z gives 2. A strong downward hit gives 2
        // even though it also has a -z part.
        mob.AddDamage(1, new Vector3(0, 0, -5));
        Assert.Equal(1, mobAnimator.GetInteger("DamageState"));
        mob.AddDamage(1, new Vector3(0, 0, 5));
        Assert.Equal(2, mobAnimator.GetInteger("DamageState"));
        mob.AddDamage(1, new Vector3(0, -10, -1));
        Assert.Equal(2, mobAnimator.GetInteger("DamageState"));
        // Three hits of 1 bring the mob from 10 to 7; 7 more brings it to exactly 0, after which a
        // further hit changes neither HP nor DamageState.
        Assert.Equal(7, mob.HP);
        mob.AddDamage(7, new Vector3(0, -10, -1));
        mob.AddDamage(1, new Vector3(0, 0, -5));
        Assert.Equal(2, mobAnimator.GetInteger("DamageState"));
        Assert.Equal(0, mob.HP);
    }

    [Fact]
    public void MobsGetRandomLooksAndTraitsWanderAndDespawn()
    {
        MobCharacters mob = AddMob(new Vector3(0, 0, 3));
        MobCharacters named = AddMob(new Vector3(0, 0, 4));
        Scenes.Set(named, "mobID", 5);
        Scenes.Run(0.05f);
        // With mobID 0, knowledge and friendryLevel are rolled in 1..4, using the random seed 7
        // set in World; mobID 5 keeps knowledge at 0.
        Assert.InRange((int)Field(mob, "knowledge"), 1, 4);
        Assert.InRange((int)Field(mob, "friendryLevel"), 1, 4);
        Assert.True(mob.transform.Find("Hair").gameObject.activeSelf);
        Assert.Equal(0, (int)Field(named, "knowledge"));

        mob.StartRandomWalk();
        var goal = (Vector2)Field(mob, "GoalPosition");
        // The wander goal lies 5 to about 19 units from the mob's start at (0, 3) in the x-z
        // plane, and within 20 s the mob stops within 1 unit of it.
        Assert.InRange(Vector2.Distance(goal, new Vector2(0, 3)), 5, 19.01f);
        Scenes.Run(20f);
        Assert.True(mob.GetComponent<Animator>().GetBool("GoNext"));
        Assert.InRange(Vector2.Distance(goal, new Vector2(mob.transform.position.x, mob.transform.position.z)), 0, 1);

        // Once the player is 100 units away, both mobs are destroyed on the next frame.
        player.transform.position = new Vector3(0, 0, 100);
        Scenes.Run(0.05f);
        Assert.True(mob == null && named == null);
    }

    [Fact]
    public void MobsFleeFromDanger()
    {
        MobCharacters mob = AddMob(new Vector3(0, 0, 3));
        Scenes.Run(0.05f);
        Animator mobAnimator = mob.GetComponent<Animator>();
        // Danger at z 1, behind the mob at z 3, sets the Danger flag. Running puts it in State 10
        // and brings it to z ≈ 11 after 1 s, and GoNext follows within 2 s more.
        mob.Danger(new Vector3(0, 0, 1));
        Assert.True(mobAnimator.GetBool("Danger"));
        Command("startRun()", mob);
        Scenes.Run(1f);
        Assert.Equal(10, mobAnimator.GetInteger("State"));
        Assert.Equal(11, mob.transform.position.z, 1);
        Scenes.Run(2f);
        Assert.True(mobAnimator.GetBool("GoNext"));
        mob.DangerExit();
        Assert.False(mobAnimator.GetBool("Danger"));

        var enemy = new GameObject("enemy");
        enemy.transform.position = new Vector3(0, 0, 24);
        // Panicking at an enemy at z 24 does not carry the mob up to z 21 within 0.5 s.
        mob.panic(enemy);
        Scenes.Run(0.5f);
        Assert.True(mob.transform.position.z < 21);
    }

    [Fact]
    public void MobGoalsSkipTheLastOne()
    {
        MobCharacters mob = AddMob(new Vector3(0, 0, 3));
        StructureBase near = AddStructure("shop", new Vector3(5, 0, 3));
        StructureBase far = AddStructure("shop", new Vector3(-9, 0, 3));
        Scenes.Run(0.05f);
        // The first call picks the nearer shop (5 units away rather than 9). The second call skips
        // that last goal and takes the far shop.
        Command("toStructureForMob(shop)", mob);
        Assert.Same(near.transform, mob.chaser.target);
        Command("toStructureForMob(shop)", mob);
        Assert.Same(far.transform, mob.chaser.target);

        // No character carries the tag nobody, so the command gives up at once by setting GoNext.
        Command("toCharacterForMob(nobody)", mob);
        Assert.True(mob.GetComponent<Animator>().GetBool("GoNext"));
        aoi.characterTag = "guide";
        Command("toCharacterForMob(guide)", mob);
        Assert.Same(aoi.transform, mob.chaser.target);
        mob.GetComponent<Animator>().SetBool("GoNext", false);
        // aoi was the last goal and is the only guide, so the repeated command finds no other
        // target and sets GoNext.
        Command("toCharacterForMob(guide)", mob);
        Assert.True(mob.GetComponent<Animator>().GetBool("GoNext"));
    }

    [Fact]
    public void FootPrintIsLeftUnderThatFootOnTheGround()
    {
        var print = new GameObject("Print");
        FootPrint template = print.AddComponent<FootPrint>();
        // The template points both its transforms at itself; the copy spawned for the foot is
        // expected to have its targetTransform moved to the foot.
        template.targetTransform = template.charaPosition = print.transform;
        // At scale 2, the R foot's local x of 0.1 becomes world x 0.2, and the print is set down
        // at y 0 below the foot's local height of 0.2.
        aoi.transform.localScale = new Vector3(2, 2, 2);
        foreach (string side in new[] { "L", "R" })
        {
            GameObject foot = Scenes.Child(aoi.gameObject, side);
            foot.transform.localPosition = new Vector3(side == "L" ? -0.1f : 0.1f, 0.2f, 0);
            Scenes.Set(aoi, side + "_FootPrintPos", foot.transform);
            Scenes.Set(aoi, side + "_FootPrintPrefab", print);
        }
        aoi.FootPrint("R");
        Scenes.Run(0.05f);
        FootPrint left = Object.FindObjectsOfType<FootPrint>().Single(p => p != print.GetComponent<FootPrint>());
        Assert.Equal(aoi.transform.Find("R"), left.targetTransform);
        // Comparing ToString output rounds both vectors to Vector3's default precision, so tiny
        // float differences do not fail the test.
        Assert.Equal(new Vector3(0.2f, 0, 5).ToString(), left.transform.position.ToString());
        Assert.Equal(2, left.transform.localScale.x);
    }
}
