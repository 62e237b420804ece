/*
 * Keyboard sound tester: PageDown and PageUp step through soundDatas with wraparound, and
 * Backspace plays the selected sound through SoundPlayer.
 */
using UnityEngine;

public class SoundTesterTool : MonoBehaviour
{
    [SerializeField]
    private SoundData[] soundDatas;

    int index;

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.PageDown))
        {
            SetIndex(1);
        }
        if(Input.GetKeyDown(KeyCode.PageUp))
        {
            SetIndex(-1);
        }
        if(Input.GetKeyDown(KeyCode.Backspace))
        {
            SoundPlayer.instance.PlaySound(soundDatas[index]);
        }
    }

    void SetIndex(int valueToAdd)
    {
        // With three sounds, stepping up from 2 wraps to 0, and stepping down from 0 wraps to 2.
        index += valueToAdd;
        if(index >= soundDatas.Length)
        {
            index = 0;
        }
        else if(index < 0)
        {
            index = soundDatas.Length - 1;
        }
    }
}
