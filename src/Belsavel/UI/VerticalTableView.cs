/*
 * Stacks cells top to bottom, each top-center anchored at the running height sum. It records the
 * total height and sizes the content to it.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public class VerticalTableView : TableViewBase
	{
		private float _contentHeight;

		public float ScrollY
		{
			get { return Content.anchoredPosition.y; }
			set { Content.anchoredPosition = new Vector2( Content.anchoredPosition.x, value ); }
		}

		public float ScrollableHeight
		{
			// For example, with content 150 tall and a viewport 100 tall, the result is 50; it is
			// never negative.
			get { return Mathf.Max( 0f, _contentHeight - Viewport.rect.height ); }
		}

		protected override void LayoutCells( Vector2[] sizes )
		{
			float y = 0f;
			for( int i = 0; i < sizes.Length; i++ )
			{
				var cell = Cells[ i ];
				if( cell != null )
				{
					var cellTransform = cell.transform as RectTransform;
					if( cellTransform != null )
					{
						cellTransform.anchorMin = new Vector2( 0.5f, 1f );
						cellTransform.anchorMax = new Vector2( 0.5f, 1f );
						cellTransform.pivot = new Vector2( 0.5f, 1f );
						cellTransform.sizeDelta = sizes[ i ];
						cellTransform.anchoredPosition = new Vector2( 0f, -y );
					}
					else
					{
						// A cell without a RectTransform is placed by its centre, so half its
						// height is added to the offset.
						cell.transform.localPosition = new Vector3( 0f, -y - sizes[ i ].y / 2f, 0f );
					}
				}
				y += sizes[ i ].y;
			}

			_contentHeight = y;
			// The height is only written when content is a separate object, which leaves the
			// table's own size untouched.
			if( Content != transform )
			{
				Content.sizeDelta = new Vector2( Content.sizeDelta.x, _contentHeight );
			}
		}
	}
}
