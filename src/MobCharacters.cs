/*
 * Drives a background NPC that CharacterBase steers through string commands in InnerCall_C and
 * through per-frame delegates in updateAction. For movement, updateAction is swapped between
 * turning steps (AjustAxcel, AjustAxcelForRun) and moving steps (Walk, run). The moving steps push
 * myCharacterController forward and call EndWalk on arrival, on timeout, at a blocking wall, or
 * when the goal falls behind. Talk events are picked from mob text master data keyed by mobID,
 * knowledge and friendryLevel, and advance one key per button click. The mob can also flee a
 * danger point, react to damage, and destroy itself when far from the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MobCharacters : CharacterBase
{
    [SerializeField()]
    protected MyCharacterController myCharacterController;

    /// <summary>
    /// 会話イベントのリスト
    /// </summary>
    Dictionary<int, MasterData.MobTextMasterData> characterTextMaster;
    /// <summary>
    /// Master key of the line being spoken; OnTaklEventButtonClick advances it by one for as long
    /// as the next key exists.
    /// </summary>
    int currentEventNum;
    /// <summary>
    /// アクションのタイマー
    /// </summary>
    float actionTimer;
    /// <summary>
    /// 床との着地を判定するレイを飛ばすタイマー
    /// </summary>
    float walkRaycastTimer;
    /// <summary>
    /// トークがビヘイビアで動いているか
    /// </summary>
    bool isMobtalkExcute;
    /// <summary>
    /// The object last chosen as a structure or character goal; the tagged searches skip it, so a
    /// repeated command picks a different target.
    /// </summary>
    public GameObject goalObject;
    public GameObject hateTarget;

    /// <summary>
    /// World position to flee from; StartRun heads directly away from it, and DangerExit resets it
    /// to Vector3.zero.
    /// </summary>
    Vector3 dangerPoint;

    [SerializeField()]
    private float moveSpeed;
    /// <summary>
    /// Multiplier applied to moveSpeed while running; OnStart replaces 0 with 4.
    /// </summary>
    [SerializeField()]
    private float runRate;
    [SerializeField()]
    private List<SkinnedMeshRenderer> hairs;
    [SerializeField()]
    private SkinnedMeshRenderer body;
    /// <summary>
    /// A value of 0 makes OnStart randomize looks and talk stats; the value is also passed as the
    /// mob key to getCurrentMobText.
    /// </summary>
    [SerializeField()]
    private int mobID;
    [SerializeField()]
    private string materialPath;
    [SerializeField()]
    private int hairColorCount;
    [SerializeField()]
    private int skinCount;
    [SerializeField()]
    private int meganeShapekeyNumber;
    [SerializeField()]
    private List<int> obakaColors;
    [SerializeField()]
    private List<int> kasikoiColors;
    /// <summary>
    /// Radius around the player that isNearPlayer checks against.
    /// </summary>
    [SerializeField()]
    private float nearDistance;
    /// <summary>
    /// オブジェクトテキストマスタでなくシナリオテキストマスタを利用するかどうか
    /// </summary>
    [SerializeField]
    private bool useScenarioTextmaster;


    /// <summary>
    /// Only randomChange sets these, to values from 1 to 4, so both stay 0 when mobID is non-zero;
    /// StartMobTalk uses them to pick the text set.
    /// </summary>
    int knowledge;
    int friendryLevel;
    // Use this for initialization
    protected override void OnStart()
    {
        if(mobID == 0)
        {
            randomChange();
        }
        walkMinDistance = 1f;
        if(runRate == 0)
        {
            runRate = 4;
        }
    }

    void randomChange()
    {
        // Unity's integer Random.Range excludes its maximum, so hair colour runs from 1 to
        // hairColorCount, skin from 1 to skinCount, and hair type from 1 to hairs.Count.
        int hairColor = UnityEngine.Random.Range(1, hairColorCount + 1);
        int skinColor = UnityEngine.Random.Range(1, skinCount + 1);
        int hairType = UnityEngine.Random.Range(1, 1 + hairs.Count);
        // Exactly one hair mesh stays active: the one at index hairType - 1.
        for (int i = 0; i < hairs.Count; i++)
        {
            if (i + 1 == hairType)
            {
                hairs[i].gameObject.SetActive(true);
            }
            else
            {
                hairs[i].gameObject.SetActive(false);
            }
        }
        // Resource names are built from the numbers: hair type 2 with colour 3 loads materialPath
        // + "hair2-3", and skin 1 loads materialPath + "skin1".
        Material hairMat = Resources.Load(materialPath + "hair" + hairType.ToString() + "-" + hairColor.ToString()) as Material;
        Debug.Log(materialPath + "hair" + hairType.ToString() + "-" + hairColor.ToString());
        Material skinMat = Resources.Load(materialPath + "skin" + skinColor.ToString()) as Material;
        
        hairs[hairType - 1].material = hairMat;
        body.material = skinMat;
        int random = UnityEngine.Random.Range(0, 100);
        if (obakaColors.Contains(hairColor))
        {
            knowledge -= 20;
        }
        if (kasikoiColors.Contains(hairColor))
        {
            knowledge += 20;
        }
        // random runs from 0 to 99, giving knowledge 1 at 20%, 2 at 30%, 3 at 40% and 4 at 10%.
        if (random < 20)
        {
            knowledge = 1;
        }
        else if(random < 50)
        {
            knowledge = 2;
        }
        else if (random < 90)
        {
            knowledge = 3;
        }
        else
        {
            knowledge = 4;
        }
        // The chance of glasses grows with the square of knowledge: 4% at 1, 16% at 2, 36% at 3
        // and 64% at 4.
        if(UnityEngine.Random.Range(0, 100) < knowledge * knowledge * 4)
        {
            body.SetBlendShapeWeight(meganeShapekeyNumber, 100);
        }
        friendryLevel = UnityEngine.Random.Range(1, 5);
    }

    // Update is called once per frame
    protected override void OnUpdate()
    {

        // isNearPlayer runs every frame, so it also keeps the animator's IsNearPlayer flag up to
        // date. Leaving nearDistance while a behaviour-driven talk is running ends that talk
        // through the conductor.
        if (!isNearPlayer())
        {
            if(isMobtalkExcute)
            {
                conductor.TalkForceTurmination();
                isMobtalkExcute = false;
            }
        }
        // MobSpawner only spawns within this same despawnDistance, so a new mob is not removed on
        // its first frame.
        if((GameScene.instance.player.transform.position - transform.position).magnitude > GameScene.instance.despawnDistance)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 焦っているよ
    /// </summary>
    public void Danger(Vector3 position)
    {
        // The animator reads the Danger flag; the stored point is what StartRun later flees from.
        dangerPoint = position;
        targetAnimator.SetBool("Danger", true);
    }
    public void DangerExit()
    {
        dangerPoint = Vector3.zero;
        targetAnimator.SetBool("Danger", false);
    }

    /// <summary>
    /// 歩く
    /// </summary>
    public override void Walk()
    {
        // Both timers grow every frame; once walkRaycastTimer passes one second, walkRayCast
        // checks for a wall ahead.
        actionTimer += Time.deltaTime;
        walkRaycastTimer += Time.deltaTime;
        if (walkRaycastTimer > 1f)
        {
            walkRayCast();
        }
        // The mob always steps along its current facing, and FaceToTarget does the steering toward
        // GoalPosition.
        myCharacterController.Move(transform.forward * Time.deltaTime * moveSpeed);
        // While chasing, walkLimitTimer limits how long the chase lasts, and the goal follows the
        // chaser object. InnerCall_C parented the chaser to this mob's parent, so its
        // localPosition is in the same space.
        if (isChase)
        {
            if (walkLimitTimer > 0)
            {
                walkLimitTimer -= Time.deltaTime;
            }
            else
            {
                EndWalk();
                return;
            }
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
        }
        Vector2 pos = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);
        float distance = Vector2.Distance(GoalPosition, pos);
        // If the goal is more than 90 degrees off the facing, updateAction switches to the turning
        // step AjustAxcel. Under lockState, which blocks that switch, the walk ends instead.
        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 90)
        {
            if (!lockState)
            {
                updateAction = delegate ()
                {
                    AjustAxcel();
                };
            }
            else
            {
                EndWalk();
                return;
            }
        }
        // State 1 is the walking value; run uses 10 and turning in place uses 2.
        if (!lockState)
        {
            targetAnimator.SetInteger("State", 1);
        }
        FaceToTarget(45);
        // The mob arrives once it is within walkMinDistance, which OnStart sets to 1.
        if (distance <= walkMinDistance)
        {
            EndWalk();
        }
    }

    public void StartRun()
    {
        // InverseTransformPoint puts the danger point in the parent's space, so subtracting
        // localPosition gives the vector from the mob to the danger. Negating its normalized form
        // points away from the danger.
        Vector3 direction = transform.parent.InverseTransformPoint(dangerPoint) - transform.localPosition;
        direction = direction.normalized * -1;
       
        // The goal lies 20 units away in the horizontal plane. For example, a mob at the origin
        // with danger at (3, 0, 4) gets direction (-0.6, 0, -0.8) and goal (-12, -16).
        SetGoal(new Vector2(transform.localPosition.x + direction.x * 20, transform.localPosition.z + direction.z * 20));
        updateAction = delegate ()
        {
            run();
        };
        // cancellAction lets AddDamage stop the run through EndWalk.
        cancellAction = delegate ()
        {
            EndWalk();
        };
    }

    public void run()
    {
        
        actionTimer += Time.deltaTime;
        walkRaycastTimer += Time.deltaTime;
        if (walkRaycastTimer > 1f)
        {
            walkRayCast();
        }
        // Same as Walk, but scaled by runRate, with 10 passed to FaceToTarget instead of 45 and a
        // fixed arrival distance of 1.0.
        myCharacterController.Move(transform.forward * Time.deltaTime * moveSpeed * runRate);
        if (isChase)
        {
            if (walkLimitTimer > 0)
            {
                walkLimitTimer -= Time.deltaTime;
            }
            else
            {
                EndWalk();
                return;
            }
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
        }
        Vector2 pos = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);
        float distance = Vector2.Distance(GoalPosition, pos);
        // Falls back to AjustAxcelForRun, so that after the turn the mob runs again rather than
        // walks.
        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 90)
        {
            if (!lockState)
            {
                updateAction = delegate ()
                {
                    AjustAxcelForRun();
                };
            }
            else
            {
                EndWalk();
                return;
            }
        }
        if (!lockState)
        {
            targetAnimator.SetInteger("State", 10);
        }
        FaceToTarget(10);
        if (distance <= 1.0f)
        {
            EndWalk();
        }
    }

    public void AjustAxcelForRun()
    {
        // Keeps turning with State 2 until the goal is within 1 degree of the facing, then hands
        // control back to run, with EndWalk as the cancel step.
        if (Mathf.Abs(GetBetweenAngle(targetAnimator.transform, GoalPosition)) > 1)
        {
            if (!lockState)
            {
                targetAnimator.SetInteger("State", 2);
            }
            FaceToTarget(720);
        }
        else
        {
            updateAction = delegate ()
            {
                run();
            };
            cancellAction = delegate ()
            {
                EndWalk();
            };
        }
    }

    void walkRayCast()
    {
        // The ray starts 0.1 above the origin and reaches 1 unit forward.
        Vector3 position = transform.position + new Vector3(0, 0.1f, 0);
        RaycastHit hit;
        // Only layers 0, 3 and 13 are tested; spawnFieldCheck uses the same mask.
        int layerMask = 1 << 0 | 1 << 3 | 1 << 13;
        Physics.Raycast(new Ray(position, transform.forward), out hit, 1, layerMask);
        if (hit.collider == null)
        {
            return;
        }
        // This is the yaw, in radians, of the rotation that turns the facing onto the hit normal.
        float angle = Quaternion.FromToRotation(transform.forward, hit.normal).eulerAngles.y * Mathf.PI / 180;
        Vector2 vec = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        // |cos| is larger than |sin| when that yaw is within 45 degrees of 0 or 180. A yaw of 180
        // gives (-1, 0) and ends the walk; a yaw of 90 gives (0, 1) and lets the walk continue.
        if (Mathf.Abs(vec.x) > Mathf.Abs(vec.y))
        {
            EndWalk();
        }
        Debug.DrawRay(transform.position + new Vector3(0, 0.1f, 0), Vector3.down * 0.11f, Color.red);
    }

    public override void InnerCall_C(string str,string intParamName)
    {
        base.InnerCall_C(str,intParamName);
        // Commands are matched by substring, so a single string can trigger several branches; the
        // base class handles the string first.
        if(str.Contains("startMobTalk("))
        {
            
            int eventType = int.Parse(ArgsParser(str)[0]);
            // An argument of 0 is treated as event type 2.
            if (eventType == 0)
            {
                eventType = 2;
            }
            StartMobTalk(eventType);
        }

        if (str.Contains("toStructureForMob("))
        {
            string[] args = ArgsParser(str);
            // If no structure matches, the GoNext flag lets the animator move on instead of
            // waiting on a goal.
            StructureBase target = SarchTaggedStructure(args[0]);
            if(target == null)
            {
                targetAnimator.SetBool("GoNext", true);
                return;
            }
            chaser.target = target.transform;
            chaser.transform.position = target.transform.position;
            // Reparenting to this mob's parent puts chaser.localPosition in the same space as
            // transform.localPosition, which GoalPosition compares against.
            chaser.transform.SetParent(transform.parent);
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
            goalObject = target.gameObject;
            updateAction = delegate ()
            {
                FaceToTarget();
            };
        }

        if (str.Contains("toCharacterForMob("))
        {
            string[] args = ArgsParser(str);
            
            CharacterBase target = SarchTaggedCharacter(args[0]);
            if (target == null)
            {
                targetAnimator.SetBool("GoNext", true);
                return;
            }
            chaser.target = target.transform;
            
            chaser.transform.position = target.transform.position;
            chaser.transform.SetParent(transform.parent);
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
            // A character target can move, so unlike the structure case, isChase makes Walk and
            // run keep re-reading the chaser's position.
            isChase = true;
            goalObject = target.gameObject;
            // Until a movement step replaces it, each frame only calls FaceToTarget.
            updateAction = delegate ()
            {
                FaceToTarget();
            };
        }

        if (str.Contains("startRun("))
        {
            StartRun();
        }
    }

    /// <summary>
    /// 会話イベントを開始する
    /// </summary>
    /// <param name="eventType"></param>
    private void StartMobTalk(int eventType)
    {
        isMobtalkExcute = true;
        // The text set is fetched once per mob and cached, so later changes to knowledge or
        // friendryLevel do not affect it.
        if (characterTextMaster == null)
        {
            characterTextMaster = MasterData.instance.getCurrentMobText(mobID, knowledge, friendryLevel);
        }
        List<int> eventList = new List<int>();
        foreach (KeyValuePair<int, MasterData.MobTextMasterData> ele in characterTextMaster)
        {
            // Starting keys end in 1 and hold the event type in their ten-thousands digits. For
            // example, 20031 % 10 = 1 and (20031 / 10000) % 100 = 2, so key 20031 starts a type 2
            // event.
            if (ele.Key % 10 == 1 && (ele.Key / 10000) % 100 == eventType)
            {
                eventList.Add(ele.Key);
            }
        }
        // The master data must hold at least one matching key, because the chosen index is read
        // straight from eventList.
        int ran = UnityEngine.Random.Range(0, eventList.Count);
        currentEventNum = eventList[ran];
        talk(currentEventNum, 3f);
    }

    public override void OnTaklEventButtonClick()
    {
        // Follow-up lines use consecutive keys, such as 20031, 20032, 20033; the first missing key
        // ends the event and sets GoNext.
        if (characterTextMaster.ContainsKey(currentEventNum + 1))
        {
            currentEventNum += 1;
            talk(currentEventNum, 3f);
        }
        else
        {
            isMobtalkExcute = false;
            targetAnimator.SetBool("GoNext", true);
        }
    }

    /// <summary>
    /// 会話させる
    /// </summary>
    /// <param name="id"></param>
    /// <param name="time"></param>
    /// <param name="isDrive"></param>
    /// <param name="isForceAuto"></param>
    public override void talk(int id, float time,bool isDrive = true,bool isForceAuto = false)
    {
        // useScenarioTextmaster decides both which conductor call is made and which table the id
        // is looked up in.
        if(useScenarioTextmaster)
        {
            conductor.talk(id, time, talkPosition, isDrive, isForceAuto);
            MasterData.ScenarioTextMasterData textData = MasterData.instance.scenarioTextMaster[id];
            // Lip sync and facial emotion apply only when the speaker of the line is this
            // character; mob text also accepts "self" as a match.
            if (textData.characterName == MasterData.instance.CharacterNameCombert(charaName))
            {
                if (GetComponent<IdleControl>() != null)
                {
                    GetComponent<IdleControl>().setLipsyncString(textData.text, time);
                }
                targetAnimator.SetInteger("Face", textData.emotion);
                
            }
        }
        else
        {
            conductor.talkForMob(id, time, talkPosition, isDrive, isForceAuto);
            MasterData.MobTextMasterData textData = MasterData.instance.mobTextMaster[id];
            if (textData.characterName == MasterData.instance.CharacterNameCombert(charaName) || textData.characterName == "self")
            {
                if (GetComponent<IdleControl>() != null)
                {
                    GetComponent<IdleControl>().setLipsyncString(textData.text,time);
                }
                targetAnimator.SetInteger("Face", textData.emotion);

            }

        }
    }

    /// <summary>
    /// ランダム移動する
    /// </summary>
    public override void StartRandomWalk()
    {
        // The integer overload gives 5 to 19 units. The angle is 0 to 359.9 degrees in steps of
        // 0.1, converted to radians.
        float distance = UnityEngine.Random.Range(5, 20);
        float angle = UnityEngine.Random.Range(0, 3600) / 10f * Mathf.PI / 180;
        SetGoal(new Vector2(transform.localPosition.x + distance * Mathf.Cos(angle), transform.localPosition.z + distance * Mathf.Sin(angle)));
        Vector2 pos = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);
        float distancel = Vector2.Distance(GoalPosition, pos);
        // A goal more than 80 degrees off the facing, or nearer than 100, starts with the turning
        // step; otherwise walking begins directly.
        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 80 || distancel < 100)
        {
            updateAction = delegate ()
            {
                AjustAxcel();
            };
        }
        else
        {
            updateAction = delegate ()
            {
                Walk();
            };
            cancellAction = delegate ()
            {
                EndWalk();
            };
        }
    }

    /// <summary>
    /// トークキャンセルされた
    /// </summary>
    public override void TalkCancelled()
    {
        targetAnimator.SetBool("GoNext", true);
    }

    /// <summary>
    /// トークを拒否された
    /// </summary>
    public override void TalkRejected()
    {
        targetAnimator.SetBool("GoNext", true);
    }

    /// <summary>
    /// 近くにプレイヤーがいないか
    /// </summary>
    /// <returns></returns>
    private bool isNearPlayer()
    {
        if ((GameScene.instance.player.transform.position - transform.position).magnitude < nearDistance)
        {
            targetAnimator.SetBool("IsNearPlayer", true);
            return true;
        }
        else
        {
            targetAnimator.SetBool("IsNearPlayer", false);
            return false;
        }
    }

    /// <summary>
    /// ダメージを受けたとき
    /// </summary>
    /// <param name="damage"></param>
    /// <param name="impact"></param>
    public override void AddDamage(float damage, Vector3 impact)
    {
        // Hits are ignored once HP is at or below zero or while invincible.
        if (HP <= 0 )
        {
            return;
        }
        if (invincibleTime > 0)
        {
            return;
        }
        // A hit cancels any walk or run in progress. The callback is cleared, so it runs only
        // once.
        if(cancellAction != null)
        {
            cancellAction();
            cancellAction = null;
        }
        Vector2 impactVec = new Vector2(impact.x, impact.z);
        float impactFoce = impactVec.magnitude;
        // A fall is a downward impact stronger than its horizontal part. For example, (1, -3, 0)
        // has a horizontal size of 1, so it counts as a fall.
        bool isFall = (impact.y < 0) && (Mathf.Abs(impact.y) > impactFoce);
        // This is positive when the horizontal impact points along the facing. With the mob facing
        // +z, an impact of (0, 0, 5) gives 5 and DamageState 2, while (0, 0, -5) gives -5 and
        // DamageState 1.
        float backRate = Vector2.Dot(new Vector2(transform.forward.x, transform.forward.z), impactVec);
        if (isFall || backRate > 0)
        {
            targetAnimator.SetInteger("DamageState", 2);
        }
        else
        {
            targetAnimator.SetInteger("DamageState", 1);
        }
        Debug.Log(damage.ToString() + "damage");
        HP -= damage;
        if (HP <= 0)
        {
            OnDie();
        }

    }

    /// <summary>
    /// SarchTaggedStructureの継承
    /// </summary>
    /// <param name="strtag"></param>
    /// <returns></returns>
    protected override StructureBase SarchTaggedStructure(string strtag)
    {
        List<StructureBase> list = GameScene.instance.AskStructureWithTag(strtag);

        // Only candidates within 999999 count, and >= lets a later, equally near candidate replace
        // an earlier one.
        float length = 999999;
        StructureBase hit = null;
        for (int i = 0; i < list.Count; i++)
        {
            float mm = Vector3.Distance(transform.position, list[i].transform.position);
            // goalObject is skipped, so the current goal is never picked again as the next one.
            if (length >= mm && list[i].gameObject != goalObject)
            {
                hit = list[i];
                length = mm;
            }
        }
        return hit;
    }

    /// <summary>
    /// SarchTaggedCharacterの継承
    /// </summary>
    /// <param name="strtag"></param>
    /// <returns></returns>
    protected override CharacterBase SarchTaggedCharacter(string strtag)
    {
        List<CharacterBase> list = GameScene.instance.AskCharacterWithTag(strtag);

        float length = 999999;
        CharacterBase hit = null;
        for (int i = 0; i < list.Count; i++)
        {
            float mm = Vector3.Distance(transform.position, list[i].transform.position);
            if (length >= mm && list[i].gameObject != goalObject)
            {
                hit = list[i];
                length = mm;
            }
        }
        return hit;

    }

    /// <summary>
    /// 近づいたら敵から逃げる
    /// </summary>
    /// <param name="enemy"></param>
    public void panic(GameObject enemy)
    {
        // The mob flees the enemy's position at this moment; that position is not tracked
        // afterwards.
        dangerPoint = enemy.transform.position;
        StartRun();
    }
}
