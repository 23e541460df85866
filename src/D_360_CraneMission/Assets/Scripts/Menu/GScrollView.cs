/*
 * Drag-scrollable panel of textured buttons laid out in MainScript's virtual GUI space. AddButton
 * grows a bounding rectangle that always includes the origin. Update turns mouse drags into a
 * scroll offset, keeps a smoothed velocity for inertial gliding after release, and clamps the
 * offset so the content stays within the border distances. A press and a release on the same
 * button with little movement count as a click and go to its listener. OnGUI draws a background
 * that moves with the scroll, then each visible button with its images and shadowed texts
 * positioned relative to the button.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GScrollView : MonoBehaviour
{
	public Vector2 mScrollOffset;
	public Texture mBackground;
	
	public float mBackgroundHeight;
	public float mBackgroundWidth;
	
	/// <summary>
	/// Click tolerance as a fraction of screen width; on a 1000-pixel screen the pointer must move
	/// less than 50 px.
	/// </summary>
	const float NormalizedPressedDist = 0.05f;
	float mBorderDistTopBottom = 0;
	float mBorderDistLeft = 0;
	float mBorderDistRight = 0;
	
	public void SetBorderDist(float topbottom, float left, float right)
	{
		mBorderDistTopBottom = topbottom;
		mBorderDistLeft = left;
		mBorderDistRight = right;
	}
	
	public float GetTopBottomBorderDist()
	{
		return mBorderDistTopBottom;
	}
	
	/// <summary>
	/// Image and Text rects are relative to their button's top-left corner.
	/// </summary>
	public class Image
	{
		public Rect mRect;
		public Texture mTexture;
		public Color mColor;
		
		public Image(Rect rect, Texture texture)
		{
			mRect = rect;
			mTexture = texture;
			mColor = Color.white;
		}
	}
	
	public class Text
	{
		public string mText;
		public GUIStyle mStyle;
		public Rect mRect;
	}
	
	public class ScrollButton
	{
		public Rect mRect;
		public Texture mTexture;
		public Color mColor;
		public List<Text> mTexts;
		public List<Image> mImages;
		public ScrollButtonClickListener mListener;
		
		public ScrollButton(Rect rect, Texture texture, ScrollButtonClickListener listener)
		{
			mColor = Color.white;
			mRect = rect;
			mTexture = texture;
			mListener = listener;
			mTexts = new List<Text>();
			mImages = new List<Image>();
		}
	}

	public interface ScrollButtonClickListener
	{
		void ScrollButtonClicked(ScrollButton b);
	}
	List<ScrollButton> mButtons;
	
	/// <summary>
	/// Starts as a zero rect, so the bounds always contain (0,0) even when every button lies
	/// elsewhere.
	/// </summary>
	Rect mBoundings;


	void Awake()
	{
		mButtons = new List<ScrollButton>();
	}
	
	public ScrollButton AddButton(Rect rect , Texture texture, ScrollButtonClickListener listener)
	{
		mBoundings.xMax = Mathf.Max(mBoundings.xMax, rect.xMax);
		mBoundings.yMax = Mathf.Max(mBoundings.yMax, rect.yMax);		
		mBoundings.xMin = Mathf.Min(mBoundings.xMin, rect.xMin);
		mBoundings.yMin = Mathf.Min(mBoundings.yMin, rect.yMin);
		
		ScrollButton b = new ScrollButton(rect, texture, listener);
		mButtons.Add(b);
		return b;
	}
	
	
	
	Vector2 mDownMousePos;
	Vector2 mDownScrollOffset;
	ScrollButton mDownButton;
	
	// Use this for initialization
	void Start ()
	{
		
		
		
	}
	Vector2 mVelocity;
	
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetMouseButtonDown(0))
		{
			mDownMousePos = Input.mousePosition;
			// Y is negated here and at release so that the drag delta matches GUI space, where y
			// grows downward.
			mDownMousePos.y = -mDownMousePos.y;
			mDownScrollOffset = mScrollOffset;
			mDownButton = GetTouchedButton();
			
		}
		
		if (Input.GetMouseButtonUp(0) && mDownButton != null)
		{
			Vector2 upMousePos = Input.mousePosition;
			upMousePos.y = -upMousePos.y;
			float dist = Vector2.Distance(upMousePos, mDownMousePos)/Screen.width;
			// A click needs small movement, the same button under the pointer at release, and a
			// listener.
			if (dist < NormalizedPressedDist  && GetTouchedButton() == mDownButton && mDownButton.mListener != null)
			{
				mDownButton.mListener.ScrollButtonClicked(mDownButton);
			
			}
			mDownButton = null;
		}
		
		if (Input.GetMouseButton(0))
		{	
			Vector2 curMousePos = Input.mousePosition;
			
			//y flipped
			curMousePos.y = -curMousePos.y;
			
			//distance is at first screenspace distance, then transposed to gui space
			Vector2 distance = (curMousePos-mDownMousePos) / Screen.width * MainScript.GUIWidth();
			Vector2 curScrollOffset = mDownScrollOffset + distance;
			if (Time.deltaTime > 0)
			{
				// Exponential smoothing keeps 85% of the old velocity and blends in 15% of this
				// frame's speed.
				mVelocity = mVelocity * 0.85f+ 0.15f*((curScrollOffset-mScrollOffset)/Time.deltaTime);
			}
			
			mScrollOffset = curScrollOffset;
		}
		else
		{
			float delta = Time.deltaTime;
			// Capping the step keeps the damping factor 1 - 3 * delta at 0.1 or more, so a long
			// frame cannot reverse the velocity.
			if (delta > 0.3) delta = 0.3f;
			mVelocity = mVelocity - mVelocity*3.0f*delta;
			mScrollOffset += mVelocity  * Time.deltaTime;
		}

		//Check Against Boundaries
		if (mScrollOffset.x + mBoundings.xMax < MainScript.GUIWidth() - mBorderDistRight)
		{
			// Right and bottom limits are applied before left and top. When content is smaller
			// than the view, the later check wins, so content sticks to the left and top; for
			// example, with xMax 400 and width 600, x is set to 200 and then reset to 0.
			mScrollOffset.x = MainScript.GUIWidth() - mBorderDistRight - mBoundings.xMax;
			mVelocity.x = 0;
		}
		if (mScrollOffset.x + mBoundings.xMin > mBorderDistLeft)
		{
			mScrollOffset.x = mBorderDistLeft - mBoundings.xMin;
			mVelocity.x = 0;
		}
		
		if (mScrollOffset.y + mBoundings.yMax < MainScript.GUIHeight()- mBorderDistTopBottom)
		{
			mScrollOffset.y = MainScript.GUIHeight() - mBorderDistTopBottom - mBoundings.yMax;
			mVelocity.y = 0;
		}
		if (mScrollOffset.y + mBoundings.yMin > mBorderDistTopBottom)
		{
			mScrollOffset.y = mBorderDistTopBottom - mBoundings.yMin;
			mVelocity.y = 0;
		}
	}
	
	ScrollButton GetTouchedButton()
	{
		//position in screen pixel
		Vector2 pos = Input.mousePosition;
		//position in GUI Coord System
		pos *= MainScript.GUIWidth() / Screen.width;
		//Y flipped
		pos.y = MainScript.GUIHeight() - pos.y;
		
		//No Scrollview
		pos -= mScrollOffset;
		
		//Test every button
		foreach(ScrollButton b in mButtons)
		{
			// Buttons are tested in the order they were added, and the first hit wins.
			if (b.mRect.Contains(pos))
			{
				return b;
			}
		} 
		return null;
	}
	
	void OnGUI()
	{
		GUI.depth = MainScript.BaseMenuDepth-1;
		MainScript.SetGUIMatrix();
		Rect textureRect = new Rect();
		Rect textRect = new Rect();
		

		//Paint Background
		if (mBackground != null)
		{
			// Maps the vertical scroll onto -1..0. With content height 1000, border 20 and GUI
			// height 400, the offset runs from 20 down to -620, which gives 0 at the top and -640
			// / 640 = -1 at the bottom.
			float bgpos = (mScrollOffset.y - mBorderDistTopBottom) / (mBoundings.height+2*mBorderDistTopBottom-MainScript.GUIHeight());
			//Move bg behind from 0 in the middle to -(bgh-guih) at the end;
			float bgsizex = mBackgroundWidth;
			float bgposy = bgpos * (mBackgroundHeight - MainScript.GUIHeight());
			
			// The background is centered horizontally; only its y follows the scroll.
			GUI.DrawTexture(new Rect((MainScript.GUIWidth()- bgsizex)*0.5f,bgposy ,          bgsizex, mBackgroundHeight), mBackground);
			
		}

		
		foreach(ScrollButton b in mButtons)
		{
			Rect rect = b.mRect;
			rect.x += mScrollOffset.x;
			rect.y += mScrollOffset.y;
			
			//Clipping
			if (rect.xMax <0) continue;
			if (rect.xMin > MainScript.GUIWidth()) continue;
			if (rect.yMax<0) continue;
			if (rect.yMin > MainScript.GUIHeight()) continue;

			GUI.color = b.mColor;
			GUI.DrawTexture(rect, b.mTexture);			
			
			foreach(Image img in b.mImages)
			{
				textureRect = img.mRect;
				textureRect.x += rect.x;
				textureRect.y += rect.y;
				GUI.color = img.mColor;

				GUI.DrawTexture(textureRect, img.mTexture);
			}
			// Reset so that the texts are drawn untinted after the images have set their own
			// colors.
			GUI.color = Color.white;
			foreach(Text t in b.mTexts)
			{
				textRect = t.mRect;
				textRect.x += rect.x;
				textRect.y += rect.y;
				MainScript.DrawShadowedGUILabel(textRect, t.mText, t.mStyle, 2.0f);				
			}
		}
		
		MainScript.ResetGUIMatrix();
	}
}
