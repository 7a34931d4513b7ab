/*
 * Holds the main menu's recognition events in a static singleton. MainMenuAudioRec invokes these
 * events after recognition, and MainMenuUI subscribes to them. In Update, Left Ctrl with Y, T or U
 * fires RecInput_哈, RecInput_嘿喽 or RecInput_哈利路亚 without using the microphone.
 */
using UnityEngine;
using UnityEngine.Events;

public class MainMenuManager : MonoBehaviour
{
    public OnCertainInputRecognizedEvent RecInput_哈利路亚_EventInstance =
        new OnCertainInputRecognizedEvent();

    public OnCertainInputRecognizedEvent RecInput_嘿喽_EventInstance =
        new OnCertainInputRecognizedEvent();

    public OnCertainInputRecognizedEvent RecInput_哈_EventInstance = new OnCertainInputRecognizedEvent();

    public OnCertainInputRecognizedEvent RecInput_Failed_EventInstance = new OnCertainInputRecognizedEvent();

    public static MainMenuManager Instance;

    [SerializeField] public MainMenuAudioRec AudioRecReference;

    private void Awake()
    {
        // Instance is assigned in Awake so that listeners added in other components' Start can
        // find it. A later instance replaces an earlier one.
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        DebugInput();
    }
    

    private void DebugInput()
    {
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Y))
        {
            RecInput_哈_EventInstance.Invoke();
        }

        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.T))
        {
            RecInput_嘿喽_EventInstance.Invoke();
        }

        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.U))
        {
            RecInput_哈利路亚_EventInstance.Invoke();
        }
    }
}
