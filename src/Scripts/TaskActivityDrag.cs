/*
 * Pages a TaskActivity by drag: the first drag of a touch picks a direction, the press moves
 * CurPage within bounds and highlights its dot, and Update eases the view there.
 */
using UnityEngine;

public class TaskActivityDrag : MonoBehaviour
{
		public TaskActivity mTaskActivity;
		public bool isTouch = false;
		public bool isOnDrag = false;
		public bool isLeft = false;
		public bool isRight = false;
	
		void OnDrag (Vector2 delta)
		{
				// Only the first drag event per touch counts, and only beyond 0.5 horizontally.
				if (!isTouch) {
						if (delta.x > 0.5) {
								isRight = true;
								isOnDrag = true;
						} else if (delta.x < -0.5) {
								isLeft = true;
								isOnDrag = true;
						}
						isTouch = true;
				}
		}
		
		void OnPress ()
		{
				// A left drag moves forward, up to Page - 1; a right drag moves back, down to 0.
				if (mTaskActivity.CurPage < mTaskActivity.Page - 1 && isLeft) {
						mTaskActivity.CurPage ++;	
				}
				if (mTaskActivity.CurPage > 0 && isRight) {
						mTaskActivity.CurPage --;	
				}
		
				for (int i = 0; i < mTaskActivity.DownPoints.Count; i ++) {
						if (mTaskActivity.DownPoints [i].Index == mTaskActivity.CurPage) {
								mTaskActivity.DownPoints [i].BG.spriteName = "quan_b";
						} else {
								mTaskActivity.DownPoints [i].BG.spriteName = "quan_a";
						}
				}
				isTouch = false;
				isLeft = false;
				isRight = false;
		}
		
		/// <summary>
		/// With clip width 500 and no softness, page 2 targets x = -1264 and clip offset 990.
		/// </summary>
		void Update ()
		{
				// 大框位置
				mTaskActivity.ObjTran.localPosition = Vector3.Lerp (mTaskActivity.ObjTran.localPosition, new Vector3 (-(mTaskActivity.CurPage * (mTaskActivity.ObjPanel.baseClipRegion.z + mTaskActivity.ObjPanel.clipSoftness.x * 2) + 264), 62, 0), Time.deltaTime * 3);
				// 裁剪位置
				mTaskActivity.ObjPanel.clipOffset = Vector2.Lerp (mTaskActivity.ObjPanel.clipOffset, new Vector2 (mTaskActivity.CurPage * (mTaskActivity.ObjPanel.baseClipRegion.z + mTaskActivity.ObjPanel.clipSoftness.x * 2) - 10, 0), Time.deltaTime * 3);
		}
	
		void OnClick ()
		{
				if (isOnDrag) {
						isOnDrag = false;	
				}
		}
}
