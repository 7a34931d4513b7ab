/*
 * Marks an NPC as healed on its first TakeHealing call. That call sets Healed, fires the
 * animator's Heal trigger, shows one of the two lines at random for 3 seconds and plays the heal
 * sound. From then on, Update moves the sprite colour 4% of the remaining distance toward white
 * each frame; for example, a channel at 0.5 becomes 0.52.
 */
using UnityEngine;

public class PatientBehaviour : MonoBehaviour
{
    private Color _targetColor = Color.white;
    private Animator _selfAnimator;
    private SpriteRenderer _spriteRendererReference;
    private static readonly string _healStr = "Heal";
    private bool _takingHealing;
    public bool Healed = false;
    private static string[] _healedShowTextArray = {"谢谢你，我亲爱的弥赛亚的使者，我将为你祈祷。","弥赛亚终将来临，他将拯救世人的灵魂，感谢你，我亲爱的朋友。"};
    /// <summary>
    /// Static, so the tip panel is looked up once, on the first heal, and every patient shares it.
    /// </summary>
    private static TipPanelCtrl _tipPanelCtrlReference = null;
    
    private void Awake()
    {
        _selfAnimator = GetComponentInChildren<Animator>(true);
        _spriteRendererReference = GetComponentInChildren<SpriteRenderer>(true);
    }

    private void Update()
    {
        if (_takingHealing)
        {
            _spriteRendererReference.color = Color.Lerp(_spriteRendererReference.color, _targetColor, 0.04f);
        }
    }

    public void TakeHealing()
    {
        if (!_takingHealing)
        {
            if (_tipPanelCtrlReference == null)
            {
                _tipPanelCtrlReference = OverlayUIManager.OverlayUIManagerInstance.AllUIPanelReferenceDictionary[OverlayUIPanelEnum.TipPanel].GetComponent<TipPanelCtrl>();
            }
            _takingHealing = true;
            Healed = true;
            _selfAnimator.SetTrigger(_healStr);
            _tipPanelCtrlReference.ShowText(_healedShowTextArray[Random.Range(0, _healedShowTextArray.Length)], 3f);
            AudioManager.HealAudio();
        }
    }
    
}
