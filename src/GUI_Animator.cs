/*
 * Shows and hides a UI panel in one of three ways, chosen by animType: an Animator driven by an
 * Open bool, a background fade with a scale-up of its Content child from a chosen point, or plain
 * activation. In each mode the object deactivates itself once hidden, so Show activates it first
 * so that Update can run.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Animator : MonoBehaviour
{
	public enum AnimationType
	{
		Animation,
		FromPoint,
		SimpleAppear
	}

	public enum InitGUIState
	{
		Show,
		Hide
	}

	public AnimationType animType;

	public InitGUIState initState;

	private Animator animator;

	private const string k_OpenTransitionName = "Opened";

	private const string k_ClosedStateName = "Closed";

	private int m_OpenParameterId;

	private Vector3 fromPoint;

	private RectTransform windowRectTransform;

	private Vector3 targetScale;

	private Vector3 refVelocity;

	private Image bgrImage;

	private Color initBgrColor;

	private float initBgrAplha;

	private float alpharefFloat;

	private void Awake()
	{
		if (animType == AnimationType.Animation)
		{
			animator = GetComponent<Animator>();
			if (animator != null)
			{
				m_OpenParameterId = Animator.StringToHash("Open");
				return;
			}
			// Without an Animator the panel falls back to plain activation.
			animType = AnimationType.SimpleAppear;
		}
		else
		{
			if (animType != AnimationType.FromPoint)
			{
				return;
			}
			bgrImage = GetComponent<Image>();
			initBgrColor = bgrImage.color;
			initBgrAplha = initBgrColor.a;
			// FromPoint panels start transparent at zero scale; the original alpha is kept as the
			// fade target.
			initBgrColor.a = 0f;
			bgrImage.color = initBgrColor;
			windowRectTransform = transform.Find("Content").GetComponent<RectTransform>();
			windowRectTransform.localScale = Vector3.zero;
		}
	}

	public void Hide()
	{
		if (animType == AnimationType.Animation)
		{
			animator.SetBool(m_OpenParameterId, false);
		}
		else
		{
			if (animType == AnimationType.FromPoint)
			{
				targetScale = Vector3.zero;
				return;
			}
			gameObject.SetActive(false);
		}
	}

	public void SetFromPoint(Vector3 fromPointWorldSpace)
	{
		if (animType != AnimationType.FromPoint)
		{
			return;
		}
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(fromPointWorldSpace);
		screenPosition.z = 0f;
		// The screen point becomes a normalised pivot, so scaling grows out of it; a point at the
		// centre of the screen gives a pivot of 0.5, 0.5.
		Vector2 newPivot = new Vector2(screenPosition.x / Screen.width, screenPosition.y / Screen.height);
		windowRectTransform.pivot = newPivot;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		// Moving it to the last sibling draws it above its siblings.
		transform.SetAsLastSibling();
		if (animType == AnimationType.Animation)
		{
			animator.SetBool(m_OpenParameterId, true);
		}
		else
		{
			if (animType != AnimationType.FromPoint)
			{
				return;
			}
			targetScale = Vector3.one;
		}
	}

	private void Update()
	{
		if (animType == AnimationType.Animation)
		{
			// Deactivates once the Closed state has played past halfway and no transition is
			// running.
			if (!animator.IsInTransition(0) && animator.GetCurrentAnimatorStateInfo(0).IsName(k_ClosedStateName) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.5f)
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			if (animType != AnimationType.FromPoint)
			{
				return;
			}
			// Unscaled delta time keeps the fade and scale moving while Time.timeScale is zero.
			initBgrColor.a = Mathf.SmoothDamp(initBgrColor.a, (targetScale != Vector3.zero) ? initBgrAplha : 0f, ref alpharefFloat, 0.1f, float.PositiveInfinity, Time.unscaledDeltaTime);
			bgrImage.color = initBgrColor;
			windowRectTransform.localScale = Vector3.SmoothDamp(windowRectTransform.localScale, targetScale, ref refVelocity, 0.1f, float.PositiveInfinity, Time.unscaledDeltaTime);
			if (Vector3.Distance(windowRectTransform.localScale, targetScale) < 0.01f && targetScale == Vector3.zero)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
