using UnityEngine;

/// <summary>
/// Slides a panel between its centre, where it stands in the scene, and one screen off on a side.
/// A slide that ends off the centre deactivates the panel; the callback comes last, so it may
/// start the next slide on the same panel.
/// </summary>
public class MenuAnim : MonoBehaviour
{
	public enum MenuAnimTypes
	{
		LeftToCenter,
		CenterToLeft,
		RightToCenter,
		CenterToRight,
		TopToCenter,
		CenterToTop,
		BottomToCenter,
	}

	private float fScrWidth = 2048.0f;
	private float fScrHeight = 1280.0f;

	private Vector3 vCenter;
	private bool bCenterSet = false;
	private Vector3 vStart;
	private Vector3 vEnd;
	private float fTime;
	private float fTimeRem;
	private bool bAnim = false;
	private MenuAnimCallBack callBack;

	void Awake()
	{
		SetCenter();
	}

	void SetCenter()
	{
		if( !bCenterSet )
		{
			vCenter = transform.localPosition;
			bCenterSet = true;
		}
	}

	public void StartAnim( MenuAnimTypes type, MenuAnimCallBack callBack = null, float time = 1 )
	{
		gameObject.SetActive( true );
		SetCenter();

		Vector3 vLeft = vCenter - new Vector3( fScrWidth, 0.0f, 0.0f );
		Vector3 vRight = vCenter + new Vector3( fScrWidth, 0.0f, 0.0f );
		Vector3 vTop = vCenter + new Vector3( 0.0f, fScrHeight, 0.0f );
		Vector3 vBottom = vCenter - new Vector3( 0.0f, fScrHeight, 0.0f );

		switch( type )
		{
		case MenuAnimTypes.LeftToCenter: vStart = vLeft; vEnd = vCenter; break;
		case MenuAnimTypes.CenterToLeft: vStart = vCenter; vEnd = vLeft; break;
		case MenuAnimTypes.RightToCenter: vStart = vRight; vEnd = vCenter; break;
		case MenuAnimTypes.CenterToRight: vStart = vCenter; vEnd = vRight; break;
		case MenuAnimTypes.TopToCenter: vStart = vTop; vEnd = vCenter; break;
		case MenuAnimTypes.CenterToTop: vStart = vCenter; vEnd = vTop; break;
		case MenuAnimTypes.BottomToCenter: vStart = vBottom; vEnd = vCenter; break;
		}

		this.callBack = callBack;
		fTime = time;
		fTimeRem = time;
		bAnim = true;
		transform.localPosition = vStart;
	}

	public void SetCenterPos()
	{
		SetCenter();
		bAnim = false;
		transform.localPosition = vCenter;
	}

	void Update()
	{
		if( !bAnim )
		{
			return;
		}

		fTimeRem -= Time.deltaTime;
		if( fTimeRem > 0.0f )
		{
			transform.localPosition = Vector3.Lerp( vStart, vEnd, 1.0f - fTimeRem / fTime );
			return;
		}

		bAnim = false;
		transform.localPosition = vEnd;
		if( vEnd != vCenter )
		{
			gameObject.SetActive( false );
		}

		if( callBack != null )
		{
			callBack.MenuAnimFinished();
		}
	}
}
