/*
 * Central hub for talk events. It keeps lists of registered EventConductors and CharacterBases,
 * and turns a click press followed by its release into a call on every one of them. Through Apply
 * and down it holds at most one current conductor with its priority, letting a higher-priority or
 * repeated request cancel the running one.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalkEventController : MonoBehaviour
{
    public static TalkEventController instance;
    List<EventConductor> conductors;
    List<CharacterBase> characters;
    bool isButtonDown = false;

    Dictionary<EventConductor, int> current;

    public int CurrentPriority;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        conductors = new List<EventConductor>();
        characters = new List<CharacterBase>();
    }

    // Update is called once per frame
    void Update()
    {
        // A click counts only as a press followed by a later release; isButtonDown remembers the
        // press across frames.
        if(InputManager.instance.AskInput(InputManager.InputType.Click)&&!isButtonDown)
            isButtonDown = true;

        if(isButtonDown&&InputManager.instance.AskInput(InputManager.InputType.ClickUP))
        {
            OnButtonClick();
            isButtonDown = false;
        }
    }

    public void RegistEventConductor(EventConductor conductor)
    {
            conductors.Add(conductor);
    }

    public void RegistCharacter(CharacterBase character)
    {
            characters.Add(character);
    }

    public void RemoveEventConductor(EventConductor conductor)
    {
        foreach(EventConductor c in conductors)
        {
            if(conductor==c)
            {
                conductors.Remove(c);
                // Stopping right after Remove is needed, since going on enumerating a list changed
                // mid-loop throws.
                break;
            }
        }

    }

    public bool IsContainConductor(EventConductor conductor)
    {
        return conductors.Contains(conductor);
    }

    public bool IsContainCharacter(CharacterBase character)
    {
        return characters.Contains(character);
    }

    public void RemoveCharacter(CharacterBase character)
    {
        foreach (CharacterBase c in characters)
        {
            if (character == c)
            {
                characters.Remove(c);
                break;
            }
        }
    }

    public void OnButtonClick()
    {
        foreach(EventConductor conductor in conductors)
        {
            conductor.OnTaklEventButtonClick();
        }

        foreach (CharacterBase character in characters)
        {
            character.OnTaklEventButtonClick();
        }
    }

    public bool Apply(EventConductor conductor,int priority)
    {
        if (current == null)
        {
            current = new Dictionary<EventConductor, int>();
        }

        // current only gains an entry when it is empty or freshly rebuilt, so it holds at most one
        // conductor.
        if (current.Count == 0)
        {
            current.Add(conductor, priority);
            return true;
         }

        bool HasCancelled = false;
        
        foreach(var keyValuePair in current)
        {
            // Example: with current {A:2}, Apply(B,3) cancels A, makes B current and returns true.
            // Apply(C,2) or Apply(C,1) then returns false and leaves B. Apply(B,1) cancels B and
            // replaces it with itself.
            if (keyValuePair.Value < priority||keyValuePair.Key ==conductor)
            {
                keyValuePair.Key.TalkCancelled();
                HasCancelled = true;
                break;
            }
        }
      
        if (HasCancelled)
        {
            // The new dictionary is made after the loop has ended, so the enumeration is not
            // disturbed.
            current = new Dictionary<EventConductor, int>();
            current.Add(conductor, priority);
        }

        return HasCancelled;
    }

    public void down(EventConductor conductor)
    {
        if (current != null && current.ContainsKey(conductor))
        {
            current.Remove(conductor);
        }
    }
}
