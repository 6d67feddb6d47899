/*
 * Drags a clipped NGUI panel horizontally. Press anchors a plane at the touch's world point,
 * facing along the panel, and Drag casts each touch onto that plane and keeps only the local x
 * part of the movement. MoveRelative then shifts the panel and moves its clip offset the opposite
 * way, so the visible window stays put while the content slides.
 */
using UnityEngine;

public class AfScrollView : MonoBehaviour
{
	protected Vector3 mLastPos;
	protected Plane mPlane;
	protected Transform mTrans;
	protected UIPanel mPanel;
	
	void Start()
	{
		mLastPos = UICamera.lastWorldPosition;
		mTrans = transform;
		mPlane = new Plane( mTrans.rotation * Vector3.back, mLastPos );
		mPanel = GetComponent<UIPanel>();
	}
	
	public void UpdateOffset(int xoffset)
	{
	    // Moves the panel without changing clipOffset, unlike MoveRelative.
	    transform.localPosition = new Vector3(transform.localPosition.x + xoffset, transform.localPosition.y, 0);
    }
    
	public void Press( bool press )
	{
		if( press )
		{
			mLastPos = UICamera.lastWorldPosition;
		    mPlane = new Plane( mTrans.rotation * Vector3.back, mLastPos );
		}
		else
		{
		}
	}
	
	public void Drag( )
	{
	    UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		Ray ray = UICamera.currentCamera.ScreenPointToRay( UICamera.currentTouch.pos );
		
		float dist = 0;
		if( mPlane.Raycast( ray, out dist ) )
		{
			Vector3 currentPos = ray.GetPoint( dist );
			Vector3 offset = currentPos - mLastPos;
			mLastPos = currentPos;
			
			// A zero offset skips the conversion; otherwise only local x survives, so vertical
			// drags do not move the panel.
			if( offset.x != 0 || offset.y != 0 || offset.z != 0 )
			{
				offset = mTrans.InverseTransformDirection( offset );
			   offset.y = 0;
			   offset.z = 0;
				offset = mTrans.TransformDirection( offset );
			}
				
			MoveAbsolute( offset );
		}
	}

	public void MoveAbsolute( Vector3 absolute )
	{
		// Subtracting the transformed origin turns a world direction into a local one without the
		// panel's position.
		Vector3 a = mTrans.InverseTransformPoint( absolute );
		Vector3 b = mTrans.InverseTransformPoint( Vector3.zero );
		MoveRelative( a - b );
	}
	
	public virtual void MoveRelative( Vector3 relative )
	{
		mTrans.localPosition += relative;
		Vector2 v = mPanel.clipOffset;
		v.x -= relative.x;
		v.y -= relative.y;
		mPanel.clipOffset = v;
	}
}
