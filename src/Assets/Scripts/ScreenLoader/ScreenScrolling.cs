/*
 * Pans a set of transforms by one shared offset, driven by mouse or first-touch drags. LateUpdate
 * measures each frame's pointer movement into change and tracks whether a drag is active. While
 * holding, the next Update adds change times scale to targetOffset and clamps it to the areaMin to
 * areaMax box. It then eases offset toward targetOffset and places each target at offset plus its
 * base offset.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;

public class ScreenScrolling : MonoBehaviour
{
	[Serializable]
	public struct ObjectOffsetPair
	{
		public Transform target;
		public Vector3 baseOffset;
	}

	public ObjectOffsetPair[] affectedObjects;

	private bool holding = false;
	
	public float scale = 1f;
	public float speed = 0.01f;
	public Vector3 areaMin=Vector3.one*100;
	public Vector3 areaMax=Vector3.one*100;

	public Vector3 targetOffset = Vector3.zero;

	private Vector3 offset = Vector3.zero;
	private Vector3 change = Vector3.zero;

	private Vector3 lastTouchPoint = Vector3.zero;

	void Start()
	{
		holding = true;
	}
	
	void Update()
	{
		if (holding)
		{
			CleanPosition();
		}
		// Lerps by a fixed fraction per frame: with speed 0.01 the gap shrinks by 1% each frame,
		// so the easing depends on frame rate.
		offset = Vector3.Lerp(offset, targetOffset, speed);

		for (int index = 0; index < affectedObjects.Length; index++)
		{
			affectedObjects[index].target.localPosition = offset + affectedObjects[index].baseOffset;
		}
	}
	
	void LateUpdate()
	{
		bool end = false;
		bool holdingtick = false;
		Vector3 point = Vector3.zero;
		// change is reset every frame, so a held but still pointer adds nothing in the next
		// Update.
		change = Vector3.zero;
		if(Camera.main)
		{
			if (Input.mousePresent)
			{
				point = Input.mousePosition;
				
				holdingtick = Input.GetMouseButton(0);
				end = Input.GetMouseButtonUp(0);
			}
			else if (Input.touchCount > 0)
			{
				Touch currentTouch = Input.GetTouch(0);
				
				point = currentTouch.position;
				
				holdingtick = Input.touchCount > 0 &&
							  currentTouch.phase != TouchPhase.Ended       &&
							  currentTouch.phase != TouchPhase.Canceled;
				
				end = Input.touchCount > 0 && (currentTouch.phase == TouchPhase.Ended ||
												currentTouch.phase == TouchPhase.Canceled);
			}
			else
			{
				holdingtick = false;
				end = false;
			}
			
			if(holdingtick)
			{
				// A stored point with squared length above 1 marks an earlier sample in this drag.
				// The first frame of a drag only records the point, so the offset does not jump.
				if(lastTouchPoint.sqrMagnitude > 1)
				{
					change = point-lastTouchPoint;
				}
				lastTouchPoint = point;
				
				holding = true;
			}
			if(end)
			{
				lastTouchPoint = Vector3.zero;
				holding = false;
			}
		}
		
	}
	
	/// <summary>
	/// Unlike ScrollToPosition, this copies the clamped target into offset for an instant jump;
	/// CleanPosition also adds any pending drag change.
	/// </summary>
	public void SnapToPosition(Vector3 pos)
	{
		targetOffset = pos;
		CleanPosition();
		offset = targetOffset;
	}

	public void ScrollToPosition(Vector3 pos)
	{
		targetOffset = pos;
		CleanPosition();
	}

	public void CleanPosition()
	{
		targetOffset += change*scale;
		
		if(targetOffset.x>areaMax.x)
		{
			targetOffset.x=areaMax.x;
		}
		    
		if(targetOffset.x<areaMin.x)
		{
			targetOffset.x=areaMin.x;
		}
		
		if(targetOffset.y>areaMax.y)
		{
			targetOffset.y=areaMax.y;
		}
		
		if(targetOffset.y<areaMin.y)
		{
			targetOffset.y=areaMin.y;
		}
		
		if(targetOffset.z>areaMax.z)
		{
			targetOffset.z=areaMax.z;
		}
		    
		if(targetOffset.z<areaMin.z)
		{
			targetOffset.z=areaMin.z;
		}
	}
}
