using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Directs the talk of the character on its object: asks TalkEventController for the turn, opens the
/// speech bubble on the player screen canvas, and hands values to its animators.
/// </summary>
public class EventConductor : MonoBehaviour
{
    public int priority;
    public List<Animator> animators;

    //表示中の吹き出し
    TextWindow window;

    /// <summary>
    /// Looked up on every use. The object must carry a CharacterBase, or the calls on character
    /// below throw.
    /// </summary>
    CharacterBase character
    {
        get { return GetComponent<CharacterBase>(); }
    }

    public void Conduct(string paramName, bool value)
    {
        foreach (Animator animator in animators)
        {
            animator.SetBool(paramName, value);
        }
    }

    public void Conduct(string paramName, int value)
    {
        foreach (Animator animator in animators)
        {
            animator.SetInteger(paramName, value);
        }
    }

    public void talk(int id, float time, Transform position, bool isDrive, bool isForceAuto)
    {
        MasterData.ScenarioTextMasterData data = MasterData.instance.scenarioTextMaster[id];
        OpenWindow(data.characterName, data.text, time, position, isDrive, isForceAuto);
    }

    public void talkForMob(int id, float time, Transform position, bool isDrive, bool isForceAuto)
    {
        MasterData.MobTextMasterData data = MasterData.instance.mobTextMaster[id];
        // A mob line whose characterName is "self" is spoken under this character's own charaName.
        OpenWindow(data.characterName == "self" ? character.charaName : data.characterName, data.text, time, position, isDrive, isForceAuto);
    }

    void OpenWindow(string charaName, string text, float time, Transform position, bool isDrive, bool isForceAuto)
    {
        // Asking again while holding the turn cancels this conductor's open bubble first.
        if (!TalkEventController.instance.Apply(this, priority))
        {
            // A rejected talk opens no bubble and registers nothing; only the character is told.
            character.TalkRejected();
            return;
        }
        // Registered once, so repeated talks by the same conductor and character add no duplicate
        // entries.
        if (!TalkEventController.instance.IsContainConductor(this))
        {
            TalkEventController.instance.RegistEventConductor(this);
        }
        if (!TalkEventController.instance.IsContainCharacter(character))
        {
            TalkEventController.instance.RegistCharacter(character);
        }
        window = ReverieUtil.AddChild(PlayerScreenCanvas.instance.gameObject, Resources.Load("Prefabs/Core/TextWindow") as GameObject).GetComponent<TextWindow>();
        window.isDrive = isDrive;
        window.isFoceAuto = isForceAuto;
        window.SetMessage(charaName, text, time, this, position);
    }

    /// <summary>
    /// Only a driven bubble is ended by the talk button; other bubbles are left open.
    /// </summary>
    public void OnTaklEventButtonClick()
    {
        if (window != null && window.isDrive)
        {
            window.ForceEnd();
        }
    }

    public void removeTalkWindow(TextWindow textWindow)
    {
        // A bubble that is no longer the current one, as after a newer talk replaced it, neither
        // releases the turn nor advances the event.
        if (textWindow != window)
        {
            return;
        }
        window = null;
        TalkEventController.instance.down(this);
        character.EndTalk();
        if (textWindow.isDrive)
        {
            //イベントを次へ進める
            Conduct("GoNext", true);
        }
    }

    public void TalkCancelled()
    {
        if (window != null)
        {
            window.cancell();
        }
        character.TalkCancelled();
    }

    public void TalkForceTurmination()
    {
        if (window != null)
        {
            window.ForceEndFromNextWindow();
        }
        TalkEventController.instance.RemoveEventConductor(this);
        TalkEventController.instance.RemoveCharacter(character);
    }

    //選択肢ダイアログ: ボタンの名前 → 押した時にアニメータの"Choice"に渡す値
    public void showDialog(string dialogMessage, Dictionary<string, string> buttonArgs)
    {
        DialogBase dialog = ReverieUtil.AddChild(PlayerScreenCanvas.instance.gameObject, Resources.Load("Prefabs/Core/DialogBase") as GameObject).GetComponent<DialogBase>();
        dialog.SetText(dialogMessage);
        foreach (KeyValuePair<string, string> button in buttonArgs)
        {
            // A value that is not an integer throws here. "Yes" → "1" makes that button set Choice
            // to 1.
            int value = int.Parse(button.Value);
            dialog.addButton(button.Key, () => Conduct("Choice", value));
        }
    }

    //名前入力ダイアログ: 入力した名前がプレイヤーの名前になる
    public void showNameInputDialog(string dialogMessage)
    {
        InputDialog dialog = ReverieUtil.AddChild(PlayerScreenCanvas.instance.gameObject, Resources.Load("Prefabs/Core/InputDialog") as GameObject).GetComponent<InputDialog>();
        dialog.SetText(dialogMessage);
        dialog.SetTextInputCompleatAction(name => PlayerData.Instance.RegistToUser("PlayerName", name));
    }
}
