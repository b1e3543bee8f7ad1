/*
 * Spawns copies of SpawnTarget at its own position and rotation while the scene is below its
 * character limit and the player is within despawnDistance. Update counts spawnTimer down and,
 * once it passes zero, tries with a 10% chance each frame. A failed check waits 1 second before
 * the next try, and a spawn waits 10.
 */
using UnityEngine;

public class MobSpawner : StructureBase
{
    [SerializeField()]
    GameObject SpawnTarget;
    float spawnTimer;

    void Start()
    {
        spawnTimer = 1;
    }
    void Update()
    {
        // Because this class has its own Update, it repeats the one-time registration that
        // StructureBase.Update performs.
        if (!isFirstUpdate)
        {
            isFirstUpdate = true;
            FirstUpdate();
        }
        int rate = UnityEngine.Random.Range(0, 100);
        spawnTimer -= Time.deltaTime;
        if(spawnTimer < 0 && GameScene.instance.characters.Count < GameScene.instance.spawnLimit && rate < 10)
        {
            // This is reset before SpawnCheck, so SpawnMob's value of 10 overrides it only when a
            // mob is actually created.
            spawnTimer = 1;
            SpawnCheck();
        }

    }

    void SpawnCheck()
    {
        
        if ((GameScene.instance.player.transform.position - transform.position).magnitude < GameScene.instance.despawnDistance && spawnFieldCheck())
        {
            SpawnMob();
        }
    }

    void SpawnMob()
    {
        GameObject mob = Instantiate(SpawnTarget);
        mob.transform.SetParent(GameScene.instance.transform);
        mob.transform.position = transform.position;
        mob.transform.rotation = transform.rotation;
        spawnTimer = 10f;

    }

    bool spawnFieldCheck()
    {

        Vector3 position = transform.position + new Vector3(0, 1, 0);
        RaycastHit hit;
        int layerMask = 1 << 0 | 1 << 3 | 1 << 13;
        // A spawn needs this ray, starting 1 unit up and reaching 3 units forward, to hit nothing.
        Physics.Raycast(new Ray(position, transform.forward), out hit, 3, layerMask);
        if (hit.collider == null)
        {
            return true;
        }
        return false;
    }
}
