/*
 * Sizes its RectTransform to the minimum or preferred layout size on each axis, capped by maxWidth
 * and maxHeight. The layout system calls SetLayoutHorizontal and then SetLayoutVertical. Each
 * fitted axis is registered with the driven-properties tracker, and enable, disable and size
 * changes request a layout rebuild.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[AddComponentMenu("Layout/Content Size Fitter (Constrained)", 141)]
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public class UIContentFitterConstrained : UIBehaviour, ILayoutSelfController
	{
        public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;

		public FitMode horizontalFit { get { return m_HorizontalFit; } set { if (SetPropertyUtility.SetStruct(ref m_HorizontalFit, value)) SetDirty(); } }

		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

		public FitMode verticalFit { get { return m_VerticalFit; } set { if (SetPropertyUtility.SetStruct(ref m_VerticalFit, value)) SetDirty(); } }
        
        [SerializeField]
		float maxWidth = 0;
        [SerializeField]
		float maxHeight = 0;

		[System.NonSerialized]
		private RectTransform m_Rect;

		private RectTransform rectTransform
		{
			get
			{
				if (m_Rect == null)
					m_Rect = GetComponent<RectTransform>();
				return m_Rect;
			}
		}

		private DrivenRectTransformTracker m_Tracker;

		protected UIContentFitterConstrained()
		{}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			// Clearing the tracker releases the driven size, and the rebuild request lets the
			// surrounding layout recompute without this fitter.
			m_Tracker.Clear();
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}
        
		protected override void OnRectTransformDimensionsChange()
		{
			SetDirty();
		}

		private void HandleSelfFittingAlongAxis(int axis)
		{
			FitMode fitting = (axis == 0 ? horizontalFit : verticalFit);
			if (fitting == FitMode.Unconstrained)
			{
				return;
			}

			// Reading rectTransform here also fills m_Rect, which the size lookup on the next line
			// reads directly.
			m_Tracker.Add(this, rectTransform, (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY));

			// Set size to min or preferred size, clamped to the maximum
			var size = fitting == FitMode.MinSize ? LayoutUtility.GetMinSize(m_Rect, axis) : LayoutUtility.GetPreferredSize(m_Rect, axis);
			var clamp = axis == 0 ? maxWidth : maxHeight;
			// For example, a preferred width of 500 with maxWidth 300 gives 300; with maxWidth 0
			// it gives 500.
			if (clamp == 0) clamp = Mathf.Infinity;
			rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, Mathf.Min(clamp, size));
		}

		/// <summary>
		/// Calculate and apply the horizontal component of the size to the RectTransform
		/// </summary>
		public virtual void SetLayoutHorizontal()
		{
			// The tracker is cleared only in the horizontal pass, so the vertical pass that
			// follows adds its axis to the same set.
			m_Tracker.Clear();
			HandleSelfFittingAlongAxis(0);
		}

		/// <summary>
		/// Calculate and apply the vertical component of the size to the RectTransform
		/// </summary>
		public virtual void SetLayoutVertical()
		{
			HandleSelfFittingAlongAxis(1);
		}

		/// <summary>
		/// Mark the LayoutFitter as dirty.
		/// </summary>
		protected void SetDirty()
		{
			// Inactive fitters request no rebuild; OnEnable calls this again once the object is
			// active.
			if (!IsActive())
				return;

			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}
	}
}
