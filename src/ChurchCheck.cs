/*
 * Acts as the exit gate of the first level. When a collider tagged Player touches this object, it
 * loads Level02 only if every patient in the serialized array reports Healed. Otherwise it shows a
 * tip on the overlay tip panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
#pragma warning disable CS0618

public class ChurchCheck : MonoBehaviour
{
    [SerializeField] private PatientBehaviour[] _patientBehaviours;

    private TipPanelCtrl _tipPanelCtrlReference;
    private InGameDialoguePanelCtrl _inGameDialoguePanelCtrlReference;

    private void Start()
    {
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.collider.CompareTag("Player"))
        {
            // The panel lookups run on the first player contact only, so the overlay UI manager
            // must exist by then. Later contacts reuse the cached references.
            if (_tipPanelCtrlReference == null)
            {
                _tipPanelCtrlReference = OverlayUIManager.OverlayUIManagerInstance.AllUIPanelReferenceDictionary[
                    OverlayUIPanelEnum.TipPanel].GetComponent<TipPanelCtrl>();
                _inGameDialoguePanelCtrlReference =
                    OverlayUIManager.OverlayUIManagerInstance.AllUIPanelReferenceDictionary[
                        OverlayUIPanelEnum.InGameDialoguePanel].GetComponent<InGameDialoguePanelCtrl>();
            }

            // Stops at the first unhealed patient. An empty array counts as all healed and loads
            // the scene at once.
            for (int i = 0; i < _patientBehaviours.Length; i++)
            {
                if (!_patientBehaviours[i].Healed)
                {
                    _tipPanelCtrlReference.ShowText("你需要救治你所见的所有苦难者");
                    return;
                }
            }

            SceneManager.LoadScene("Level02");
        }
    }
}
