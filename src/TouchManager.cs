/*
 * Collects each frame's touches into the static touches list, which is rebuilt in every Update, so
 * readers see only the current frame. On iOS and Android it copies the device touches. Elsewhere
 * the left mouse button acts as finger 0, and holding left Alt before pressing adds a mirrored
 * finger 1 for testing two-finger input.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchData
{
	public int fingerId;
	public Vector3 position;
	public TouchPhase phase;
}

public class TouchManager : MonoBehaviour
{
	public static List<TouchData> touches;
	public static bool touchDevice { get; private set; }

	private static TouchManager instance;

	public static bool simulateTouches
	{
		get
		{
			return false;
		}
	}

	private bool touched;
	private bool multitouch;
	private Vector3 firstTouch;
	private Vector3 secondTouch;
	private Vector3 touchesCenter;

	void Start()
	{
		// Only the first instance survives scene loads; any later copy destroys its own object at
		// once.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			DestroyImmediate(gameObject);
		}

		touchDevice = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
	}

	void Update()
	{
		touches = new List<TouchData>();
		if (touchDevice)
		{
			ProcessTouches();
		}
		else
		{
			ProcessMouse();
		}
	}

	private void AddTouch(int fingerId, Vector3 pos, TouchPhase phase)
	{
		TouchData touchData = new TouchData();
		touchData.fingerId = fingerId;
		touchData.position = pos;
		touchData.phase = phase;

		touches.Add(touchData);
	}

	private void ProcessTouches()
	{
		foreach (Touch touch in Input.touches)
		{
			AddTouch(touch.fingerId, touch.position, touch.phase);
		}
	}

	private void ProcessMouse()
	{
		if (!touched)
		{
			//Start multitouch
			if (Input.GetKeyDown(KeyCode.LeftAlt))
			{
				multitouch = true;
				touchesCenter = Input.mousePosition;
			}
			//Stop multitouch
			else if (Input.GetKeyUp(KeyCode.LeftAlt))
			{
				multitouch = false;
			}
		}

		//Move multitouch
		if (touched && multitouch)
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				// With multitouch and left Shift held, the mirror centre follows the mouse
				// movement since the last frame, so both fingers move together instead of
				// pinching.
				Vector3 offset = Input.mousePosition - firstTouch;
				touchesCenter += offset;
			}
		}

		//Start touch
		if (Input.GetMouseButtonDown(0))
		{
			touched = true;

			firstTouch = Input.mousePosition;
			AddTouch(0, firstTouch, TouchPhase.Began);

			if (multitouch)
			{
				secondTouch = GetSecondTouch(firstTouch);
				AddTouch(1, secondTouch, TouchPhase.Began);
			}
		}
		//Move touch
		else if (Input.GetMouseButton(0))
		{
			firstTouch = Input.mousePosition;
			AddTouch(0, firstTouch, TouchPhase.Moved);

			if (multitouch)
			{
				secondTouch = GetSecondTouch(firstTouch);
				AddTouch(1, secondTouch, TouchPhase.Moved);
			}
		}
		//Stop touch
		else if (Input.GetMouseButtonUp(0))
		{
			touched = false;

			firstTouch = Input.mousePosition;
			AddTouch(0, firstTouch, TouchPhase.Ended);

			if (multitouch)
			{
				secondTouch = GetSecondTouch(firstTouch);
				AddTouch(1, secondTouch, TouchPhase.Ended);
			}

			// Releasing the mouse also ends multitouch, so Alt must be pressed again for the next
			// two-finger touch.
			multitouch = false;
		}
	}

	private Vector3 GetSecondTouch(Vector3 firstTouch)
	{
		Vector3 offset = firstTouch - touchesCenter;
		return touchesCenter - offset;
	}
}
