/*
 * Acts as the gate that ends the second level. On contact with a Player-tagged collider it checks
 * every assigned patient and loads Level03 only when all are Healed. Otherwise it shows a reminder
 * on the overlay tip panel and does nothing else.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
#pragma warning disable CS0618

public class ChurchLevel02 : MonoBehaviour
{
    [SerializeField] private PatientBehaviour[] _patientBehaviours;
    private TipPanelCtrl _tipPanelCtrlReference;
    private InGameDialoguePanelCtrl _inGameDialoguePanelCtrl;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.collider.CompareTag("Player"))
        {
            // Both overlay panels are looked up on the first player contact only, and later
            // contacts reuse the cached references.
            if (_tipPanelCtrlReference == null)
            {
                _tipPanelCtrlReference = OverlayUIManager.OverlayUIManagerInstance.AllUIPanelReferenceDictionary[
                    OverlayUIPanelEnum.TipPanel].GetComponent<TipPanelCtrl>();
                _inGameDialoguePanelCtrl = OverlayUIManager.OverlayUIManagerInstance.AllUIPanelReferenceDictionary[
                    OverlayUIPanelEnum.InGameDialoguePanel].GetComponent<InGameDialoguePanelCtrl>();
            }

            // The first patient with Healed false shows the tip and returns before any scene load.
            // A zero-length array skips the loop and loads the scene directly.
            for (int i = 0; i < _patientBehaviours.Length; i++)
            {
                if (!_patientBehaviours[i].Healed)
                {
                    _tipPanelCtrlReference.ShowText("请救治途中所有正处于苦难中的人们。");
                    return;
                }
            }

            SceneManager.LoadScene("Level03");
        }
    }
}
