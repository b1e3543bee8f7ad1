/*
 * Drives a scene character through an Animator: script strings given to Call_C are split into
 * commands that set animator integers, read or write flags, adjust the player, or start turning
 * and walking toward a goal. Movement is a small state machine kept in updateAction, which Update
 * calls every frame and which AjustAxcel, Walk, FaceToTarget and EndWalk swap among, ending by
 * setting the animator bool "GoNext". The goal is an x,z point, often copied from the chaser
 * object's local position after it is reparented next to this character. Update also fires one
 * delayed animator parameter, counts down invincibility, and registers the character with
 * GameScene on its first frame, while OnDestroy removes it. Damage respects invincibility, cancels
 * a running walk and calls OnDie when HP reaches zero.
 */
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;

// キャラクタの移動区分けするコンポーネント
public class CharacterBase : MonoBehaviour
{
    public string charaName;
    public string characterTag;
    /// <summary>
    /// Receives talk and dialog requests; talk uses it without a null check, while the dialog
    /// methods skip when it is null.
    /// </summary>
    public EventConductor conductor;


    [SerializeField]
    protected Transform talkPosition;
    [SerializeField]
    protected Animator targetAnimator;

    /// <summary>
    /// Indexed by the number argument of objectHide and objectShow.
    /// </summary>
    public List<GameObject> OnOffObjects;


    /// <summary>
    /// Its transform marks the goal once reparented under this object's parent; its target is set
    /// to the structure, character, player or camera being followed or looked at.
    /// </summary>
    public TargetChaser chaser;

    /// <summary>
    /// Per-frame behaviour run by Update; null means no turn or walk is in progress.
    /// </summary>
    protected System.Action updateAction;
    /// <summary>
    /// Set when walking begins and invoked once by AddDamage, which then clears it.
    /// </summary>
    protected System.Action cancellAction;

    /// <summary>
    /// The single pending delayed animator parameter; WaitForSecond replaces it.
    /// </summary>
    ExcuteLater excuteLaterItem;

    /// <summary>
    /// An x,z pair compared against targetAnimator's local x,z position.
    /// </summary>
    protected Vector2 GoalPosition;


    /// <summary>
    /// Random goals take x from x..x+width and z from y..y+height.
    /// </summary>
    public Rect walkArea;

    /// <summary>
    /// When true, the walk methods leave "State" unchanged, and Walk stops instead of turning
    /// again.
    /// </summary>
    public bool lockState;

    /// <summary>
    /// Per-character string flags read and written by the CharacterFlags commands.
    /// </summary>
    public Dictionary<string, string> flagMap;

    /// <summary>
    /// While true, Walk refreshes the goal from the chaser every frame and spends walkLimitTimer.
    /// </summary>
    protected bool isChase = false;

    /// <summary>
    /// Seconds of chasing left.
    /// </summary>
    protected float walkLimitTimer;
    /// <summary>
    /// Seconds since the last resetActionTimer, compared by checkActionTimer.
    /// </summary>
    protected float actionTimerForAnimator;
    /// <summary>
    /// Counts down every frame and may go negative; damage is ignored while it is above zero.
    /// </summary>
    protected float invincibleTime;

    /// <summary>
    /// Arrival radius for Walk, defaulting to 10.
    /// </summary>
    protected float walkMinDistance;

    [SerializeField]
    private Transform L_FootPrintPos;
    [SerializeField]
    private Transform R_FootPrintPos;
    [SerializeField]
    private GameObject L_FootPrintPrefab;
    [SerializeField]
    private GameObject R_FootPrintPrefab;

    [SerializeField]
    private GameObject L_FootPrintParticle;
    [SerializeField]
    private GameObject R_FootPrintParticle;


    public float HP;

    /// <summary>
    /// Ensures registration with GameScene happens once, on the first Update.
    /// </summary>
    bool isFirstUpdate = false;

    /// <summary>
    /// paramType 0 sets a bool, 1 an int and 2 a float; any other value sets nothing.
    /// </summary>
    public struct ExcuteLater
    {
        public float duration;
        public string paramName;
        public string param;
        public int paramType;
        public bool isActive;
    }
    // Use this for initialization
    void Start()
    {
        flagMap = new Dictionary<string, string>();
        excuteLaterItem = new ExcuteLater();
        isFirstUpdate = false;
        walkMinDistance = 10;
        // Subclass hook that runs after the fields above are ready.
        OnStart();
    }
    protected virtual void OnStart()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!isFirstUpdate)
        {
            // Registration happens on this component's first frame rather than in Start; OnDestroy
            // undoes it.
            GameScene.instance.AddCharacter(this);
            isFirstUpdate = true;
        }
        actionTimerForAnimator += Time.deltaTime;
        if (updateAction != null)
        {
            // Runs whichever turn or walk phase is current; the phases may replace this delegate
            // while it runs.
            updateAction();
        }

        if (excuteLaterItem.isActive)
        {
            excuteLaterItem.duration -= Time.deltaTime;
            
            if (excuteLaterItem.duration <= 0)
            {
                // The item is passed by value, so the stored field is cleared on the next line.
                ExcuteLatorItemExcute(excuteLaterItem);
                excuteLaterItem.isActive = false;
            }
        }
        invincibleTime -= Time.deltaTime;
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {

    }

    void ExcuteLatorItemExcute(ExcuteLater item)
    {
        if(item.paramType == 0)
        {
            // Only the spellings true, True, TRUE and 1 count as true.
            bool bParam = item.param == "true" || item.param == "True" || item.param == "TRUE" || item.param == "1";
            targetAnimator.SetBool(item.paramName, bParam);
        }
        if (item.paramType == 1)
        {
            targetAnimator.SetInteger(item.paramName, int.Parse(item.param));
        }
        if (item.paramType == 2)
        {
            targetAnimator.SetFloat(item.paramName, float.Parse(item.param, CultureInfo.InvariantCulture));
        }
        item.isActive = false;
    }

    public virtual void talk(int id,float time,bool isDrive = true, bool isForceAuto = false)
    {
        conductor.talk(id, time, talkPosition, isDrive, isForceAuto);
        // The text entry is found by id, and the lip sync and face change only apply when its
        // speaker name matches this character's name after CharacterNameCombert.
        MasterData.ScenarioTextMasterData data = MasterData.instance.scenarioTextMaster[id];
        if (data.characterName == MasterData.instance.CharacterNameCombert(this.charaName))
        {
            if ( GetComponent<IdleControl>() != null)
            {
                GetComponent<IdleControl>().setLipsyncString(data.text, time);
            }
            
            // "Face" takes the emotion number; EndTalk resets it to 0.
            targetAnimator.SetInteger("Face", data.emotion);
        }
    }
    public virtual void EndTalk()
    {
        targetAnimator.SetInteger("Face", 0);
    }
    public virtual void showDialog(string dialogMessage, Dictionary<string,string  > buttonArgs)
    {
        if (conductor != null)
        {
            conductor.showDialog(dialogMessage, buttonArgs);
        }
    }
    public virtual void showNameInputDialog(string dialogMessage)
    {
        if (conductor != null)
        {
            conductor.showNameInputDialog(dialogMessage);
        }
    }

    /// <summary>
    /// These empty hooks are for subclasses to fill in.
    /// </summary>
    public virtual void OnTaklEventButtonClick()
    {
        
    }

    public virtual void TalkRejected()
    {
        
    }
    public virtual void TalkCancelled()
    {
        
    }


    /// <summary>
    /// Commands are separated by '$' and run in order, all writing to the same int parameter. For
    /// "isNearPlayer(5)$checkActionTimer(2)" the second result overwrites the first.
    /// </summary>
    public void Call_C(string str,string intParamName)
    {
        string[] strs = str.Split('$');
        for(int i = 0; i < strs.Length; i++)
        {
            InnerCall_C(strs[i], intParamName);
        }
       
    }
    /// <summary>
    /// Each check is separate and case-sensitive, so a string runs every command whose name with
    /// its opening parenthesis it contains.
    /// </summary>
    public virtual void InnerCall_C(string str,string intParamName)
    {
        if (str.Contains("isNearPlayer("))
        {
            string[] strs = ArgsParser(str);
            // Distance is measured on the x,z plane from the animator's world position; with
            // "isNearPlayer(3)" and the player 2 units away the parameter becomes 1.
            Vector2 own = new Vector2(targetAnimator.transform.position.x, targetAnimator.transform.position.z);
            Vector3 playerPosition = GameScene.instance.player.transform.position;
            Vector2 player = new Vector2(playerPosition.x,playerPosition.z);
            
            if(Vector2.Distance(own,player) < float.Parse(strs[0], CultureInfo.InvariantCulture))
            {
                targetAnimator.SetInteger(intParamName, 1);
            }
            else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }
        }
        if (str.Contains("faceToPlayer("))
        {
            // The player position is captured once, so the goal does not follow later player
            // movement.
            chaser.transform.position = GameScene.instance.player.transform.position;
            chaser.transform.SetParent(transform.parent);
            Vector3 pos = chaser.transform.localPosition;
            Vector2 goal = new Vector2(pos.x, pos.z);
            SetGoal(goal);

            // Turns toward the goal until it is within 1°, then sets GoNext and stops.
            updateAction = delegate
            {
                FaceToTarget();
            };
        }

        if (str.Contains("LookPlayer("))
        {
            chaser.target = GameScene.instance.mainCamera.transform;
            targetAnimator.SetBool("LookAt", true);
        }

        if (str.Contains("LookPlayerEnd("))
        {
            chaser.target = null;
            targetAnimator.SetBool("LookAt", false);
        }

        if (str.Contains("toStructure("))
        {
            string[] strs = ArgsParser(str);
            // Picks the nearest structure with the tag and turns toward where it is now.
            StructureBase structureBase = SarchTaggedStructure(strs[0]);
            chaser.target = structureBase.transform;
            chaser.transform.position = structureBase.transform.position;
            chaser.transform.SetParent(transform.parent);
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
            updateAction = delegate
            {
                FaceToTarget();
            };
        }

        if (str.Contains("toCharacter("))
        {
            
            string[] strs = ArgsParser(str);
            CharacterBase characterBase = SarchTaggedCharacter(strs[0]);
            chaser.target = characterBase.transform;
            chaser.transform.position = characterBase.transform.position;
            chaser.transform.SetParent(transform.parent);
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
            // isChase stays on, so a later startWalk keeps following the chaser's position.
            isChase = true;
            updateAction = delegate
            {
                FaceToTarget();
            };
        }

        if (str.Contains("objectHide("))
        {
            string[] strs = ArgsParser(str);
            OnOffObjects[int.Parse(strs[0])].SetActive(false);
        }

        if (str.Contains("objectShow("))
        {
            string[] strs = ArgsParser(str);
            OnOffObjects[int.Parse(strs[0])].SetActive(true);
        }

        if (str.Contains("startWalk("))
        {

            // Uses whatever GoalPosition was last set.
            StartWalk();
        }
        if (str.Contains("walkQuit("))
        {
            EndWalk();
        }

        if (str.Contains("chasePlayer("))
        {
            string[] strs = ArgsParser(str);
            // Argument is the chase time in seconds; the goal is refreshed from the chaser on each
            // Walk frame.
            walkLimitTimer = float.Parse(strs[0], CultureInfo.InvariantCulture);
            chaser.target = GameScene.instance.player.transform;
            chaser.transform.SetParent(transform.parent);
            isChase = true;
            StartWalk();
        }

        if(str.Contains("sceneChange("))
        {
            string[] strs = ArgsParser(str);
            // Only a second argument written exactly as "false" passes false.
            if(strs.Length > 1 && strs[1] == "false")
            {
                SceneRoot.Instance.SceneChange(int.Parse(strs[0]),false);
            }
            else
            {
                SceneRoot.Instance.SceneChange(int.Parse(strs[0]), true);
            }
        }

        if(str.Contains("readFromCharacterFlags("))
        {
            string[] strs = ArgsParser(str);
            // The result is 1 only when the key exists and its value equals the second argument; a
            // missing key gives 0.
            if (flagMap.ContainsKey(strs[0]))
            {
                if(flagMap[strs[0]] == strs[1])
                {
                    targetAnimator.SetInteger(intParamName, 1);
                    
                }
                else
                {
                    targetAnimator.SetInteger(intParamName, 0);
                }
            }
            else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }
        }

        if (str.Contains("writeToCharacterFlags("))
        {
            string[] strs = ArgsParser(str);
            // The indexer adds the key or overwrites it.
            flagMap[strs[0]] = strs[1];
        }

        if (str.Contains("readFromFlags("))
        {
            string[] strs = ArgsParser(str);
            targetAnimator.SetInteger(intParamName, PlayerData.Instance.ReadFromFlags(int.Parse(strs[0])) ? 1 : 0);
        }
        if (str.Contains("writeToFlags("))
        {
            string[] strs = ArgsParser(str);
            bool res = strs[1] == "true" || strs[1] == "TRUE" || strs[1] == "True" || strs[1] == "1";
            
            PlayerData.Instance.WriteToFlags(int.Parse(strs[0]),res);
        }
        if (str.Contains("addImmortalToPlayer("))
        {
            // immortal is always set. For "addImmortalToPlayer()" ArgsParser returns one empty
            // string, so canRespawn is left unchanged.
            GameScene.instance.player.immortal = true;
            string[] strs = ArgsParser(str);
            if (strs.Length != 0 && strs[0] != "")
            {
                bool res = strs[0] == "true" || strs[0] == "TRUE" || strs[0] == "True" || strs[0] == "1";

                GameScene.instance.player.canRespawn = res;
            }
        }
        if (str.Contains("checkActionTimer("))
        {
            string[] strs = ArgsParser(str);
            // Strictly greater: with "checkActionTimer(2)" the result is 0 at exactly 2 seconds.
            if (actionTimerForAnimator > float.Parse(strs[0], CultureInfo.InvariantCulture))
            {
                targetAnimator.SetInteger(intParamName, 1);
            }
            else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }
        }

        if (str.Contains("resetActionTimer("))
        {
            actionTimerForAnimator = 0f;
        }
        
        if (str.Contains("startPlayerDieGaze("))
        {
            string[] strs = ArgsParser(str);
            // The helper's delegate sets the parameter to 1 and destroys the helper object once
            // the player's HP is at or below zero.
            GameObject gazeObj = new GameObject("PlayerDieGaze");
            AnimationParamAsynchronousProcess animationParamAsynchronousProcess = gazeObj.AddComponent<AnimationParamAsynchronousProcess>();
            animationParamAsynchronousProcess.updateAction = delegate
            {
                if(GameScene.instance.player.HP <=0)
                {
                    targetAnimator.SetInteger(intParamName, 1);
                    Destroy(gazeObj);
                }
            };
        }

        if (str.Contains("isPlayerFront("))
        {
            string[] strs = ArgsParser(str);


            Vector2 own = new Vector2(targetAnimator.transform.position.x, targetAnimator.transform.position.z);
            Vector2 forwardOwn =new Vector2(targetAnimator.transform.forward.x,targetAnimator.transform.forward.z);
            Vector3 playerPosition = GameScene.instance.player.transform.position;
            Vector2 player = new Vector2(playerPosition.x, playerPosition.z);
            Vector2 vec1 = player - own;
            // A non-negative dot product means the player is ahead or exactly to the side, within
            // 90° of facing.
            if (Vector2.Dot(forwardOwn,vec1) >= 0)
            {
                targetAnimator.SetInteger(intParamName, 1);
            }
            else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }
        }

        if (str.Contains("isPlayerRight("))
        {
            string[] strs = ArgsParser(str);
            Vector2 own = new Vector2(targetAnimator.transform.position.x, targetAnimator.transform.position.z);
            Vector2 forwardOwn = new Vector2(targetAnimator.transform.forward.x, targetAnimator.transform.forward.z);
            Vector3 playerPosition = GameScene.instance.player.transform.position;
            Vector2 player = new Vector2(playerPosition.x, playerPosition.z);
            Vector2 vec1 = player - own;
            // 外積を求める
            float cross = forwardOwn.x *vec1.y - forwardOwn.y * vec1.x;
            // Facing +z gives forward (0,1); a player at +x gives vec1 (1,0), so cross = 0·0 − 1·1
            // = −1 and the result is 1 (right).
            if (cross < 0)
            {
                targetAnimator.SetInteger(intParamName, 1);
            }
            else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }
        }

        if (str.Contains("setInvincibleTime("))
        {
            string[] strs = ArgsParser(str);
            // Sets seconds of immunity that count down in Update.
            invincibleTime = float.Parse(strs[0], CultureInfo.InvariantCulture);
        }
        if (str.Contains("setWalkMinDistance("))
        {
            string[] strs = ArgsParser(str);
            walkMinDistance = float.Parse(strs[0], CultureInfo.InvariantCulture);
        }

        if (str.Contains("setPlayerSpeed("))
        {
            string[] strs = ArgsParser(str);
            float speed = float.Parse(strs[0], CultureInfo.InvariantCulture);
            GameScene.instance.player.moveSpeed = speed;
        }

        if (str.Contains("setPlayerJumpPower("))
        {
            string[] strs = ArgsParser(str);
            float jumpPower = float.Parse(strs[0], CultureInfo.InvariantCulture);
           GameScene.instance.player.jumpPower = jumpPower;
        }
        if (str.Contains("setPlayerScale("))
        {
            string[] strs = ArgsParser(str);
            float scaleX = float.Parse(strs[0], CultureInfo.InvariantCulture);
            float scaleZ = float.Parse(strs[1], CultureInfo.InvariantCulture);
            // The first argument is the uniform scale for all three axes and the second is the
            // tween time, so two arguments are required.
            iTween.ScaleTo(GameScene.instance.player.gameObject,iTween.Hash( "x", scaleX , "y", scaleX, "z", scaleX, "time", scaleZ, "isLocal", true));
        }

        if (str.Contains("setCameraDistance("))
        {
            string[] strs = ArgsParser(str);
            float distance = float.Parse(strs[0], CultureInfo.InvariantCulture);
            // Sets how far the player's camera renders.
            GameScene.instance.player.mainCamera.farClipPlane = distance;
        }
    }

    /// <summary>
    /// Strips every ')' and splits the text after the first '(' on commas: "writeToFlags(3,true)"
    /// gives ["3","true"]. Spaces are kept, and a string without '(' returns null.
    /// </summary>
    protected string[] ArgsParser(string strValue)
    {
        if (strValue.Contains("("))
        {
            strValue = strValue.Replace(")", "");
            string[] strs2 = strValue.Split('(');
            string[] strs = strs2[1].Split(',');
            return strs;
        }

        return null;

    }

    //走行処理------------------------------------------------------------------------------------------------


    //ランダム目的地に走る
    public virtual void StartRandomWalk()
    {
        // The random y is used as the goal's z.
        float goalX = Random.Range(walkArea.x, walkArea.x + walkArea.width);
        float goalY = Random.Range(walkArea.y, walkArea.y + walkArea.height);

        SetGoal(new Vector2(goalX, goalY));

        Vector2 start = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);

        float distance = Vector2.Distance(GoalPosition, start);

        // The character turns in place first when the goal is more than 80° off its facing or
        // closer than 100; otherwise it walks straight away.
        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 80 || distance < 100)
        {
            updateAction = delegate
            {
                AjustAxcel();
            };

        }
        else
        {
            updateAction = delegate
            {
                Walk();
            };

            // cancellAction is only set on the direct walk branch; on the turn branch AjustAxcel
            // sets it when the walk starts.
            cancellAction = delegate
            {
                EndWalk();
            };

        }
    }

    //目的地に走る
    public void StartWalk()
    {
        
        // Same choice as StartRandomWalk, but it keeps the existing GoalPosition.
        Vector2 start = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);
        float distance = Vector2.Distance(GoalPosition, start);

        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 80 || distance < 100)
        {
            updateAction = delegate
            {
                AjustAxcel();
            };

        }
        else
        {
            updateAction = delegate
            {
                Walk();
            };

            cancellAction = delegate
            {
                EndWalk();
            };

        }
    }

    //走行開始時のまとめ処理
    public void AjustAxcel()
    {
        // Turns at up to 60° per second with "State" 2 until within 1°, then hands over to Walk.
        if (Mathf.Abs(GetBetweenAngle(targetAnimator.transform, GoalPosition)) > 1.0f)
        {
            if(!lockState)targetAnimator.SetInteger("State", 2);
            FaceToTarget(60);

        }
        else
        {
            updateAction = delegate
            {
                Walk();
            };

            cancellAction = delegate
            {
                EndWalk();
            };

        }

    }

    //目的地の方向に向く
    public void FaceToTarget()
    {
        // Same turn as AjustAxcel, but it finishes by setting GoNext instead of walking.
        if (Mathf.Abs(GetBetweenAngle(targetAnimator.transform, GoalPosition)) > 1.0f)
        {
            if(!lockState)targetAnimator.SetInteger("State", 2);
            FaceToTarget(60);

        }
        else
        {
            targetAnimator.SetBool("GoNext", true);
            Debug.Log("faceToTarget end");
            updateAction = null;
        }
    }

    public virtual void Walk()
    {
        if (isChase)
        {
            // walkLimitTimer only runs down during a chase, and ending the walk then skips the
            // rest of the frame.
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


        Vector2 start = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);
        float distance = Vector2.Distance(GoalPosition, start);

        // A goal that drifts more than 45° while closer than 100 switches to AjustAxcel from the
        // next frame; steering still runs this frame.
        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 45 && distance <100)
        {
            if (!lockState)
            {
                updateAction = delegate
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

        if (!lockState)
        {
            targetAnimator.SetInteger("State", 1);
        }
        // Steers at up to 10° per second; this method only turns the transform and sets "State".
        FaceToTarget(10);



        // Arrival is reached once within walkMinDistance of the goal.
        if (distance <= walkMinDistance)
        {
            EndWalk();
        }
    }

    //目的地につく
    public void EndWalk()
    {
        // Sets GoNext and clears updateAction, but leaves cancellAction set.
        if (!lockState) targetAnimator.SetInteger("State", 0);
        isChase = false;
        Debug.Log("walk end");
        targetAnimator.SetBool("GoNext", true);

        updateAction = null;
    }


    /// <summary>
    /// Returns the nearest tagged structure in world distance. Because of &gt;=, the later one of
    /// equally near candidates wins, and an empty list returns null.
    /// </summary>
    protected virtual StructureBase SarchTaggedStructure(string strtag)
    {
        List<StructureBase> structureBases = GameScene.instance.AskStructureWithTag(strtag);
        float smallDistance = 999999;
        StructureBase ItemBase = null;
        for (int i = 0; i < structureBases.Count; i++)
        {
            float dis = Vector3.Distance(transform.position, structureBases[i].transform.position);

            if (smallDistance >= dis)
            {
                smallDistance = dis;
                ItemBase = structureBases[i];
            }
        }

        return ItemBase;
    }
    /// <summary>
    /// Same nearest-match search as above, over characters.
    /// </summary>
    protected virtual CharacterBase SarchTaggedCharacter(string strtag)
    {
        List<CharacterBase> characterBases = GameScene.instance.AskCharacterWithTag(strtag);
        float smallDistance = 999999;
        CharacterBase ItemBase = null;
        for (int i = 0; i < characterBases.Count; i++)
        {
            float dis = Vector3.Distance(transform.position, characterBases[i].transform.position);

            if (smallDistance >= dis)
            {
                smallDistance = dis;
                ItemBase = characterBases[i];
            }
        }

        return ItemBase;
    }





    //キャラクタのダメージ処理
    public virtual void AddDamage(float damage,Vector3 impact)
    {
        // Hits are ignored while dead or invincible, so OnDie runs only on the hit that brings HP
        // to zero or below.
        if (HP <= 0||invincibleTime > 0)
        {
            return;
        }

        if (cancellAction != null)
        {
            cancellAction();
            cancellAction = null;
        }
        Debug.Log(damage.ToString() + "damage");
        HP -= damage;

        if (HP <= 0)
        {
            OnDie();
        }

    }
    public virtual void OnDie()
    {

    }
    //目的地設定
    public void SetGoal(Vector2 goal)
    {
        GoalPosition = goal;
    }

    public void WaitForSecond(ExcuteLater excuteLater)
    {
        // The new item only fires if its isActive is true, and it replaces any pending one.
        excuteLaterItem = excuteLater;
    }

    //2地点間の角度を計測
    protected float GetBetweenAngle(Transform start, Vector2 goal)
    {
        //向いている地点
        Vector2 forward = new Vector2(start.transform.forward.x, start.transform.forward.z);
        //目的地
        Vector2 to = new Vector2(goal.x - start.transform.localPosition.x, goal.y - start.transform.localPosition.z);

        //x軸に対する角度算出
        float toAngleA = Mathf.Atan2(forward.y, forward.x);
        float toAngleB = Mathf.Atan2(to.y, to.x);

        //2地点の角度の差
        float angle = Vector2.Angle(forward, to);

        // Vector2.Angle is unsigned, so the result is 0 to 180 degrees; a goal straight behind
        // gives 180.
        return angle;
    }

    /// <summary>
    /// Rotates about y by at most maxSpeed × deltaTime degrees; at 60 and 0.02 s that is 1.2° per
    /// frame. Negative cross means the goal is to the right, so the yaw is positive.
    /// </summary>
    protected void FaceToTarget(float maxSpeed)
    {
        //向いている地点
        Vector3 p = targetAnimator.transform.forward;
        Vector2 forward = new Vector2(targetAnimator.transform.forward.x, targetAnimator.transform.forward.z);
        //目的地
        Vector2 to = new Vector2(GoalPosition.x - targetAnimator.transform.localPosition.x, GoalPosition.y - targetAnimator.transform.localPosition.z);
        //x軸に対する角度算出
        float toAngleA = Mathf.Atan2(forward.y, forward.x);
        float toAngleB = Mathf.Atan2(to.y, to.x);

        //2地点の角度の差
        float cross = (forward.x * to.y) - (forward.y * to.x);

        float angle = Vector2.Angle(forward, to);
        if (angle > maxSpeed * Time.deltaTime)
        {
            angle = maxSpeed * Time.deltaTime;
        }
        // The debug rays show facing in red and the goal direction in blue (right) or green
        // (left).
        Debug.DrawRay(transform.position + new Vector3(0, 1, 0), new Vector3(forward.x, 0, forward.y) * 10, Color.red);

        if (cross < 0)
        {
            Debug.DrawRay(transform.position + new Vector3(0, 1, 0), new Vector3(to.x, 0, to.y) * 10, Color.blue);
            targetAnimator.transform.Rotate(new Vector3(0, angle, 0));
        }
        else
        {
            Debug.DrawRay(transform.position + new Vector3(0, 1, 0), new Vector3(to.x, 0, to.y) * 10, Color.green);
            targetAnimator.transform.Rotate(new Vector3(0, -angle, 0));
        }
    }

    public void FootPrint( string LOrR)
    {
        GameObject footPrintPrefab = L_FootPrintPrefab;
        Transform footPrintTransform = L_FootPrintPos;
        // Only the exact string "R" picks the right foot; any other value uses the left.
        if (LOrR == "R")
        {
            footPrintPrefab = R_FootPrintPrefab;
            footPrintTransform = R_FootPrintPos;
        }
        GameObject footPrint = Instantiate(footPrintPrefab);
        footPrint.transform.position = footPrintTransform.position;
        footPrint.transform.rotation = footPrintTransform.rotation;
        // The print copies the character's local scale.
        footPrint.transform.localScale = transform.localScale;
        footPrint.GetComponent<FootPrint>().targetTransform = footPrintTransform;
        footPrint.GetComponent<FootPrint>().charaPosition = transform;
    }

    private void OnDestroy()
    {
        GameScene.instance.removeCharacter(this);
    }
}
