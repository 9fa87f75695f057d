/*
 * Drives an on-screen brake button. Each frame it shows or hides the child "Image" according to
 * visible, and while released it watches for a mouse press or a new touch close to the image. When
 * one lands, the button grabs control: the image is enlarged and SetBraking is called on the
 * Ball's Control every frame. Control is released when the mouse button goes up or the grabbing
 * finger ends or vanishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrakeButton : MonoBehaviour
{
	public bool visible = true;
	public float expandButtonToScaleWhenPressed = 2f;
	private GameObject image;
	private RectTransform imageTransform;
	private RectTransform myTransform;
	/// <summary>
	/// True from a press that started over the image until its release.
	/// </summary>
	private bool grabbedControl;
	/// <summary>
	/// fingerId of the grabbing touch, read only on mobile.
	/// </summary>
	private int inputTouchID;

	private Control control;



	// Use this for initialization
	void Start()
	{
		this.image = this.transform.FindChild("Image").gameObject;
		this.imageTransform = this.image.GetComponent<RectTransform>();
		this.myTransform = GetComponent<RectTransform>();
		this.control = GameObject.Find("Ball").GetComponent<Control>();
	}

	// Update is called once per frame
	void Update()
	{
		if (this.visible)
		{
			this.image.SetActive(true);
		}
		else
		{
			this.image.SetActive(false);
		}

		if (this.imageTransform == null)
		{
			// Re-runs the lookups when the RectTransform reference is missing.
			this.Start();
		}

		if (grabbedControl)
		{
			if (Application.isMobilePlatform)
			{
				// return control when the touch ends
				int index = System.Array.FindIndex(Input.touches, t => t.fingerId == inputTouchID);
				// Index below zero means the finger is no longer listed, so control is released
				// even if its Ended phase was never seen.
				if (index < 0 || (Input.touches[index].phase == TouchPhase.Ended))
				{
					grabbedControl = false;
				}
			}
			if (!Application.isMobilePlatform)
			{
				// return control when mouse button goes up
				if (!Input.GetMouseButton(0))
				{
					grabbedControl = false;
				}
			}
			this.imageTransform.localScale = new Vector3(
			expandButtonToScaleWhenPressed,
				expandButtonToScaleWhenPressed,
				1);
			// Looks the Ball up again, so braking still works if it was absent when Start ran.
			if (control == null)
			{
				GameObject ball = GameObject.Find("Ball");
				if (ball != null)
				{
					control = ball.GetComponent<Control>();
				}
			}
			if (this.control != null)
			{
				this.control.SetBraking();
			}
		}
		else
		{
			this.imageTransform.localScale = new Vector3(1,1,1);
			bool shouldWeIteratetouches = false;
			if (Application.isMobilePlatform)
			{
				if (Input.touchCount > 0)
				{
					shouldWeIteratetouches = true;
				}
			}
			if (!Application.isMobilePlatform)
			{
				// True only on the frame the button goes down, so holding it and dragging onto the
				// image never grabs.
				if (Input.GetMouseButtonDown(0))
				{
					shouldWeIteratetouches = true;
				}
			}
			if (shouldWeIteratetouches)
			{
				if (!Application.isMobilePlatform)
				{
					Vector3 mousePos = Input.mousePosition;
					Vector3 diff = mousePos - this.imageTransform.position;
					float magnitude = diff.magnitude;
					// The hit area is a circle of radius rect.width around the image position.
					// With width 100 and the image at (500,200), a click at (560,280) is exactly
					// 100 away and does not grab.
					if (magnitude < this.imageTransform.rect.width)
					{
						grabbedControl = true;
					}
				}
				else
				{
					for (int a = 0; a < Input.touchCount; a++)
					{
						// Only touches that began this frame can grab, and break keeps the first
						// match.
						if (Input.touches[a].phase == TouchPhase.Began)
						{
							Vector3 touchPos = (Vector3)Input.touches[a].position;
							Vector3 diff = touchPos - this.imageTransform.position;
							float magnitude = diff.magnitude;
							if (magnitude < this.imageTransform.rect.width)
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
	}

}
