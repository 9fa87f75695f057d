using UnityEngine;

/// <summary>
/// The on-screen stick. While visible, one press that began on the image holds it, and the offset
/// from the image's centre, in half image widths and capped at length 1, drives the ball.
/// </summary>
public class TouchInput : MonoBehaviour
{
	public bool visible;
	private GameObject image;
	private RectTransform imageTransform;
	private bool grabbedControl;
	private int inputTouchID;

	private Control control;

	// Use this for initialization
	void Start()
	{
		this.image = this.transform.FindChild("Image").gameObject;
		this.imageTransform = this.image.GetComponent<RectTransform>();
		this.control = GameObject.Find("Ball").GetComponent<Control>();
	}

	// Update is called once per frame
	void Update()
	{
		this.image.SetActive(this.visible);
		if (!this.visible)
		{
			return;
		}

		if (grabbedControl)
		{
			Vector3 pos = Input.mousePosition;
			if (Application.isMobilePlatform)
			{
				// return control when the touch ends
				int index = System.Array.FindIndex(Input.touches, t => t.fingerId == inputTouchID);
				if (index < 0 || (Input.touches[index].phase == TouchPhase.Ended))
				{
					grabbedControl = false;
				}
				else
				{
					pos = Input.touches[index].position;
				}
			}
			else if (!Input.GetMouseButton(0))
			{
				// return control when mouse button goes up
				grabbedControl = false;
			}

			Vector2 stick = Vector2.zero;
			if (grabbedControl)
			{
				stick = (pos - this.imageTransform.position) / (this.imageTransform.rect.width / 2);
				if (stick.magnitude > 1)
				{
					stick.Normalize();
				}
			}
			this.control.inputRawTouchStick = stick;
		}
		else if (!Application.isMobilePlatform)
		{
			// same hit test as BrakeButton: within the rect width of the image centre
			if (Input.GetMouseButtonDown(0) && (Input.mousePosition - this.imageTransform.position).magnitude < this.imageTransform.rect.width)
			{
				grabbedControl = true;
			}
		}
		else
		{
			for (int a = 0; a < Input.touchCount; a++)
			{
				// only a touch that starts on the stick grabs it
				if (Input.touches[a].phase == TouchPhase.Began)
				{
					Vector3 touchPos = (Vector3)Input.touches[a].position;
					if ((touchPos - this.imageTransform.position).magnitude < this.imageTransform.rect.width)
					{
						grabbedControl = true;
						inputTouchID = Input.touches[a].fingerId;
						break;
					}
				}
			}
		}
	}
}
