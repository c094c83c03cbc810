/*
 * A button for picking a horse from a list. Init fills the name and tier labels. Pressing the
 * button punches both labels and raises a static event carrying this button and its horse. The dim
 * and bright methods also set the label scale back to one.
 */
using UnityEngine;

public class HorseSelectButtonComponent : MonoBehaviour {
    public delegate void SelectedHandler(HorseSelectButtonComponent component, Horse horse);
    /// <summary>
    /// The event is static, so one subscriber hears presses from every button.
    /// </summary>
    public static event SelectedHandler OnSelect;

    public UILabel HorseNameLabel;
    public UILabel HorseTierLabel;

    private Horse _horse;

    public void RaiseSelected() {
        if (OnSelect != null) {
            OnSelect(this, _horse);
        }
    }

    public void Init(Horse horse, int tier)
    {
        _horse = horse;
        // A horse whose attr1 is exactly 100 is shown as TBD and takes the tier passed in, which
        // is written onto the horse. Any other horse shows its own tier.
        if (_horse.attr1 == 100)
        {
            HorseNameLabel.text = "TBD";
            HorseTierLabel.text = "TIER " + (tier);
            _horse.tier = tier;
        }
        else
        {
            HorseNameLabel.text = _horse.name;
            HorseTierLabel.text = "TIER " + _horse.tier;
        }
    }

    public void OnPressed() {
        UIUtils.PunchScale(HorseNameLabel.gameObject, new Vector3(0.3f, 0.3f, 0.3f), 0.3f, null);
        UIUtils.PunchScale(HorseTierLabel.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.3f, null);

        RaiseSelected();
    }

    public void SetAlphaLow()
    {
        HorseNameLabel.alpha = 0.3f;
        HorseTierLabel.alpha = 0.3f;

        // Scale goes back to one along with the alpha, undoing any leftover punch from OnPressed.
        HorseNameLabel.transform.localScale = Vector3.one;
        HorseTierLabel.transform.localScale = Vector3.one;
    }

    public void SetAlphaHigh()
    {
        HorseNameLabel.alpha = 1.0f;
        HorseTierLabel.alpha = 1.0f;

        HorseNameLabel.transform.localScale = Vector3.one;
        HorseTierLabel.transform.localScale = Vector3.one;
    }
}
