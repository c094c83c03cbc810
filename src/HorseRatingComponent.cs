/*
 * Shows a popup with a horse's name and four attribute bars. Each bar animates from the horse's
 * current value to its value after the training rewards. Awake hides the popup and shrinks it to
 * zero scale. Init then shows it, builds one bar under each of the four locators, and grows the
 * popup to full size. Tapping the backing destroys the popup.
 */
using UnityEngine;
using DG.Tweening;
public class HorseRatingComponent : MonoBehaviour {

    public GameObject AttributeBarPrefab;

    public UILabel Title;

	public Transform AttributeOneLocator;

	public Transform AttributeTwoLocator;

	public Transform AttributeThreeLocator;

	public Transform AttributeFourLocator;

    void Awake()
    {
        gameObject.SetActive(false);
        transform.localScale = Vector3.zero;
    }
	//attr1 = SPEED
	//attr2 = ACCELERATION
	//attr3 = STAMINA
	//attr4 = FINISH
	public void Init(Horse h, float[] trainingRewards) {
        gameObject.SetActive(true);
        Title.text = h.name;

		// Each target is the current value plus the reward at that attribute's index, clamped
		// between the current value and that attribute's max. A negative reward therefore leaves
		// the bar where it is. For example, attr1 80 with reward 30 and max 100 gives 100.
		float speedTemp = Mathf.Clamp (h.attr1 + trainingRewards[(int)Horse.Attributes.SPEED], h.attr1, h.maxAttr1);
		float accelTemp = Mathf.Clamp (h.attr2 + trainingRewards[(int)Horse.Attributes.ACCELERATION], h.attr2, h.maxAttr2);
		float stamTemp = Mathf.Clamp (h.attr3 + trainingRewards[(int)Horse.Attributes.STAMINA], h.attr3, h.maxAttr3);
		float finishTemp = Mathf.Clamp (h.attr4 + trainingRewards[(int)Horse.Attributes.FINISH], h.attr4, h.maxAttr4);

		// One min and max taken across all four attributes is passed to every bar, so all bars
		// share the same scale.
		float rangeMin = Mathf.Min(h.minAttr1, h.minAttr2, h.minAttr3, h.minAttr4);
		float rangeMax = Mathf.Max (h.maxAttr1, h.maxAttr2, h.maxAttr3, h.maxAttr4);

        // SPEED
		CreateBarPrefabForAttribute(this.AttributeOneLocator, h.attr1, speedTemp, h.maxAttr1, "Speed", rangeMin, rangeMax);
        // ACCELERATION
		CreateBarPrefabForAttribute(this.AttributeTwoLocator, h.attr2, accelTemp, h.maxAttr2, "Acceleration", rangeMin, rangeMax);
        // STAMINA
        CreateBarPrefabForAttribute(this.AttributeThreeLocator, h.attr3, stamTemp, h.maxAttr3, "Stamina", rangeMin, rangeMax);
        // FINISH
		CreateBarPrefabForAttribute(this.AttributeFourLocator, h.attr4, finishTemp, h.maxAttr4, "Finish", rangeMin, rangeMax);




        // Awake set the scale to zero, so this tween grows the popup to full size over 0.4
        // seconds.
        transform.DOScale(Vector3.one, 0.4f);

    }

    private void CreateBarPrefabForAttribute(Transform toParentTo, float startAttrib, float endAttrib, float maxAttrib, string attributeName, float rangeMin, float rangeMax) {
        GameObject clone = GameObject.Instantiate(AttributeBarPrefab);

        clone.transform.SetParent(toParentTo);
        // The reset comes after SetParent, so it acts on the clone as a child of its locator.
        TTUtils.ResetToZero(clone.transform);

        AttributeBarComponent bar = clone.GetComponent<AttributeBarComponent>();
  		bar.SetData(startAttrib, endAttrib, maxAttrib, attributeName, rangeMin, rangeMax);
        // SetData must run before Animate so the bar has its start, end and range values.
        bar.Animate();

    }

    public void OnBackingTapped() {
        GameObject.Destroy(gameObject);
    }
}
