/*
 * Turns a fixed pool of child cells under rootContent into an endlessly wrapping scroller over a
 * larger list of element indices. Drag, wheel, inertia in LateUpdate and PageBack/PageForward each
 * compute a new position for ContentHead and pass it to SetContentAnchoredPosition. That method
 * moves every child by the same delta, then relocates any child that has left rootContent to the
 * opposite end of the row or column. Each relocation shifts the visible index range by one,
 * renames the recycled child and fires hide and show events, followed by one range-changed event
 * per call. Initialize must run before any movement, since it sets the head child and the index
 * range.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Belsavel.Core;

namespace UnityEngine.UI
{
    // An infinite carousel UI-ScrollRect
    [SelectionBase]
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRectWrap : UIBehaviour, ICanvasElement, IScrollHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
    {
        /// <summary>
        /// Container whose children are the recycled cells. Awake reads or adds its
        /// GridLayoutGroup, and a child counts as visible while rootContent.IsChildOverlapping
        /// reports it, which decides every wrap.
        /// </summary>
        [SerializeField]
        private RectTransform m_rootContent;
        public RectTransform rootContent { get { return m_rootContent; } }

        /// <summary>
        /// Reference child whose anchoredPosition stands for the scroll position in wheel and
        /// inertia math. Initialize sets it from rootContent, and IsActive is false while it is
        /// null.
        /// </summary>
        [SerializeField]
        private RectTransform m_contentHead;
        public RectTransform ContentHead{ get { return m_contentHead; } set { m_contentHead = value; } }

        //Wrap movement only supports vertical/horizontal
        [SerializeField]
        private ScrollType m_scrollType;

        /// <summary>
        /// When set, wheel and drag input is ignored, but PageBack, PageForward and any glide
        /// already under way still move the content.
        /// </summary>
        [SerializeField]
        private bool m_draggingDisabled = false;

        [SerializeField]//Left inertia ON, so we can have paging later
        private bool m_Inertia = true;
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }

        /// <summary>
        /// Fraction of velocity left after one second of unscaled time: 0.135 turns a 200 units/s
        /// fling into about 27 units/s after a second.
        /// </summary>
        [SerializeField]
        private float m_DecelerationRate = 0.135f; // Only used when inertia is enabled
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }


        [SerializeField]
        private float m_ScrollSensitivity = 1.0f;
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }


        [SerializeField]
        private ScrollVisibleRange m_OnElementRangeChanged = new ScrollVisibleRange();
        public ScrollVisibleRange onElementRangeChanged { get { return m_OnElementRangeChanged; } set { m_OnElementRangeChanged = value; } }

        [SerializeField]
        private ScrollElementChange m_OnElementHide = new ScrollElementChange();
        public ScrollElementChange onElementDismissed { get { return m_OnElementHide; } set { m_OnElementHide = value; } }
        
        [SerializeField]
        private ScrollElementChange m_OnElementShow = new ScrollElementChange();
        public ScrollElementChange onElementShow { get { return m_OnElementShow; } set { m_OnElementShow = value; } }

        private RectTransform m_ViewRect;
        /// <summary>
        /// Lazily cached RectTransform of this object; pointer positions are converted into its
        /// local space, so drag deltas are in this rect's units.
        /// </summary>
        private RectTransform viewRect
        {
            get
            {
                if (m_ViewRect == null)
                {
                    m_ViewRect = (RectTransform)transform;
                }
                return m_ViewRect;
            }
        }
        // The offset from handle position to mouse down position
        private Vector2 m_PointerStartLocalCursor = Vector2.zero;
        /// <summary>
        /// Virtual content position at drag start; OnDrag adds the pointer delta to this rather
        /// than to ContentHead, whose own position jumps whenever it is wrapped.
        /// </summary>
        private Vector2 m_ContentStartPosition = Vector2.zero;

        // This velocity is in canvas space, so this is how far the content will move during a 1 second interval
        private Vector2 m_Velocity;
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        /// <summary>
        /// True between a left-button begin drag and end drag; while set, inertia is skipped and
        /// SetContentAnchoredPosition measures deltas against _tempAnchorPosition.
        /// </summary>
        private bool m_Dragging;

        [SerializeField]
        private float _flingMultiplier = 1.0f; //How fast scroll rect will glide after pointer release
        [SerializeField]
        private float _pageSmoothTime = 0.1f;
        /// <summary>
        /// Set by PageBack/PageForward and cleared in LateUpdate once within 1 unit of _pageTarget;
        /// while set, LateUpdate runs no inertia.
        /// </summary>
        private bool _isPaging = false;
        /// <summary>
        /// Destination of the virtual position; each extra page call during a run adds another cell
        /// step, so two quick PageForward calls target two cells away.
        /// </summary>
        Vector2 _pageTarget = Vector2.zero;

        /// <summary>
        /// Set at PostLayout in Rebuild and cleared in OnDisable, so EnsureLayoutHasRebuilt forces
        /// a canvas update only until the first layout pass after enabling.
        /// </summary>
        [NonSerialized]
        private bool m_HasRebuiltLayout = false;

        /// <summary>
        /// Running virtual scroll position used while dragging or paging; it keeps accumulating
        /// across wraps, unlike ContentHead's anchoredPosition, so deltas stay continuous.
        /// </summary>
        Vector2 _tempAnchorPosition = new Vector2();

        /// <summary>
        /// Spans between the outermost children's anchored x (row) and y (column) positions,
        /// recomputed in every SetContentAnchoredPosition before any wrapping.
        /// </summary>
        float _cellRowLength;
        float _cellColumnLength;
        GridLayoutGroup _layout;
        /// <summary>
        /// Element indices shown by the head and tail children; the range wraps around
        /// _totalElements, so _rangeEnd can be below _rangeStart.
        /// </summary>
        int _rangeStart = 0;
        int _rangeEnd;
        /// <summary>
        /// Sibling indices of the children currently showing _rangeStart and _rangeEnd; they rotate
        /// around the child count as cells are recycled.
        /// </summary>
        int _childHeadIndex = 0;
        int _childTailIndex;
        int _totalElements;

        /// <summary>
        /// One cell plus spacing along x, the step a single page moves.
        /// </summary>
        private float CellWidthOffset
        {
            get
            {
                return _layout.cellSize.x + _layout.spacing.x;
            }
        }

        private float CellHeightOffset
        {
            get
            {
                return _layout.cellSize.y + _layout.spacing.y; 
            }
        }

        /// <summary>
        /// Jump that carries a child from one end of the row past the other: four 100-wide cells
        /// with 10 spacing sit at 0, 110, 220 and 330, giving 330 + 110 = 440, so the child at 0
        /// lands at 440, one step after the last.
        /// </summary>
        private float HorizontalOffset
        {
            get
            {
                return _cellRowLength + CellWidthOffset;
            }
        }

        /// <summary>
        /// Same jump along y, used for vertical wraps.
        /// </summary>
        private float VerticalOffset
        {
            get
            {
                return _cellColumnLength + CellHeightOffset;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Grid cell size and spacing set the step sizes, so a GridLayoutGroup is added when
            // missing; rootContent must be assigned before Awake.
            _layout = rootContent.GetComponent<GridLayoutGroup>();
            if (_layout == null)
            {
                _layout = rootContent.gameObject.AddComponent<GridLayoutGroup>();
            }
        }

        public void Initialize(int totalElements)
        {
            Initialize(totalElements, 0);
        }

        /// <summary>
        /// Maps the children, in sibling order, to consecutive elements from startingElementIndex:
        /// five children, 20 elements and start 18 give range 18 to (18 + 4) % 20 = 2.
        /// totalElements must be positive, since zero makes the modulo throw.
        /// </summary>
        public void Initialize(int totalElements, int startingElementIndex)
        {
            m_contentHead = m_rootContent.FirstChild();

            _totalElements = totalElements;
            _childHeadIndex = 0;
            _childTailIndex = rootContent.childCount - 1;

            _rangeStart = startingElementIndex;
            _rangeEnd = (startingElementIndex + (rootContent.childCount - 1)) % _totalElements;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
         
            // Register the scroll rect as a ICanvasElement so that GraphicRebuildTracker interact with it correctly
            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            m_HasRebuiltLayout = false;
            
            base.OnDisable();
        }

        /// <summary>
        /// Requiring ContentHead keeps wheel and drag input off until Initialize or the inspector
        /// supplies it.
        /// </summary>
        public override bool IsActive()
        {
            return base.IsActive() && ContentHead != null;
        }
         
        /// <summary>
        /// Forces a canvas update when no PostLayout rebuild has happened since enabling, so
        /// positions read next reflect the laid-out grid; skipped while a layout rebuild is
        /// running.
        /// </summary>
        protected void EnsureLayoutHasRebuilt()
        {
            if (!m_HasRebuiltLayout && !CanvasUpdateRegistry.IsRebuildingLayout())
                Canvas.ForceUpdateCanvases();
        }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }
        /// <summary>
        /// Starts an animated move of one cell step, +x for horizontal and +y for vertical, and
        /// stops any inertia first.
        /// </summary>
        public virtual void PageBack()
        {
            StopMovement();

            // Only the first call of a paging run seeds start and target from ContentHead; later
            // calls keep the running target so steps add up.
            if(!_isPaging)
            {
                _tempAnchorPosition = ContentHead.anchoredPosition;
                _pageTarget = ContentHead.anchoredPosition;                
            }
            _isPaging = true;

            if (m_scrollType == ScrollType.Horizontal)
            {
                _pageTarget.x += CellWidthOffset;
            }
            else
            {
                _pageTarget.y += CellHeightOffset;    
            }
        }

        /// <summary>
        /// Mirror of PageBack, stepping the target by -x or -y.
        /// </summary>
        public virtual void PageForward()
        {
            StopMovement();

            if(!_isPaging)
            {
                _tempAnchorPosition = ContentHead.anchoredPosition;
                _pageTarget = ContentHead.anchoredPosition;            
            }
            _isPaging = true;

            if (m_scrollType == ScrollType.Horizontal)
            {
                _pageTarget.x -= CellWidthOffset;
            }
            else
            {
                _pageTarget.y -= CellHeightOffset;    
            }
        }

        /// <summary>
        /// Rebuilds the scroll rect based on the contents anchorPosition and size
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing)
        {
            // Only the PostLayout pass counts: it marks layout as rebuilt for
            // EnsureLayoutHasRebuilt.
            if (executing != CanvasUpdate.PostLayout)
                return;

            m_HasRebuiltLayout = true;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if( IsActive() == false || m_draggingDisabled)
            {
                return;
            }

            EnsureLayoutHasRebuilt();

            Vector2 delta = data.scrollDelta;
            // Down is positive for scroll events, while in UI system up is positive.
            delta.y *= -1;
            // Wheel motion on the other axis is redirected: for a horizontal scroller, scrollDelta
            // (0, 3) becomes (0, -3) after the flip, then x takes -3 and y is cleared, so content
            // moves 3 × sensitivity to the left.
            if( m_scrollType == ScrollType.Vertical )
            {
                if( Mathf.Abs( delta.x ) > Mathf.Abs( delta.y ) )
                {
                    delta.y = delta.x;
                }
                delta.x = 0;
            }
            if( m_scrollType == ScrollType.Horizontal )
            {
                if( Mathf.Abs( delta.y ) > Mathf.Abs( delta.x ) )
                {
                    delta.x = delta.y;
                }
                delta.y = 0;
            }
            
            // Neither dragging nor paging applies here, so SetContentAnchoredPosition takes the
            // delta against ContentHead's actual position.
            Vector2 position = ContentHead.anchoredPosition;
            position += delta * m_ScrollSensitivity;

            SetContentAnchoredPosition(position);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // A new press stops any glide before a drag decides whether to begin.
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if(eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if(IsActive() == false || m_draggingDisabled)
            {
                return;
            }

            m_PointerStartLocalCursor = Vector2.zero;
            // The press point in viewRect space is the base for every OnDrag delta and for the
            // fling speed.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = ContentHead.anchoredPosition;
            // Resets the virtual position to the head's real position, so the first drag delta is
            // measured from where the content actually is.
            _tempAnchorPosition = m_ContentStartPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if(eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if(m_draggingDisabled)
            {
                return;
            }

            m_Dragging = false;

            //Re-enable inertia
            if(m_Inertia)
            {
                Vector2 localMousePos;
                // If the release point can't be mapped into viewRect, no fling velocity is set.
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localMousePos))
                {
                    return;
                }

                // Fling speed is the whole drag displacement, not a per-second rate: a 200-unit
                // drag with multiplier 1 starts inertia at 200 units per second.
                m_Velocity = (localMousePos - m_PointerStartLocalCursor) * _flingMultiplier;
            }   
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if(eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if(IsActive() == false || m_draggingDisabled)
            {
                return;
            }

            Vector2 localMousePos;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localMousePos))
            {
                return;
            }

            // The position is absolute from drag start, so dropped drag events don't accumulate
            // error.
            var pointerDelta = localMousePos - m_PointerStartLocalCursor;
            Vector2 position = m_ContentStartPosition + pointerDelta;
            SetContentAnchoredPosition(position);
        }

        /// <summary>
        /// Moves a child that left on the left one full row length past the rightmost child and
        /// advances the range; unlike the right-to-left move it has no overlap check.
        /// </summary>
        private bool MoveChildLeftToRight(RectTransform child)
        {
            var pos = child.anchoredPosition;
            pos.x += HorizontalOffset;
            child.anchoredPosition = pos;

            ShiftRangeForward();

            return true;
        }

        /// <summary>
        /// Moves a child that left on the right to the far left, but keeps the move only if it then
        /// overlaps rootContent; otherwise it is put back and false leaves the range unchanged.
        /// </summary>
        private bool MoveChildRightToLeft(RectTransform child)
        {
            var pos = child.anchoredPosition;
            pos.x -= HorizontalOffset;
            child.anchoredPosition = pos;

            if (!rootContent.IsChildOverlapping(child))
            {
                pos.x += HorizontalOffset;
                child.anchoredPosition = pos;
                return false;
            }

            ShiftRangeBack();

            return true;
        }

        /// <summary>
        /// Vertical counterpart of the left-to-right move: a child above goes below the lowest one
        /// and the range advances.
        /// </summary>
        private bool MoveChildTopToBottom(RectTransform child)
        {
            var pos = child.anchoredPosition;

            pos.y -= VerticalOffset;
            child.anchoredPosition = pos;

            ShiftRangeForward();

            return true;
        }

        /// <summary>
        /// Moves a child below back to the top, undone with false if it would still not overlap
        /// rootContent.
        /// </summary>
        private bool MoveChildBottomToTop(RectTransform child)
        {
            var pos = child.anchoredPosition;

            pos.y += VerticalOffset;
            child.anchoredPosition = pos;

            if (!rootContent.IsChildOverlapping(child))
            {
                pos.y -= VerticalOffset;
                child.anchoredPosition = pos;
                return false;
            }

            ShiftRangeBack();

            return true;
        }

        /// <summary>
        /// Advances the range by one: the head child's element is hidden, then both child indices
        /// rotate forward so the child just moved to the far end becomes the tail and is renamed
        /// and shown. Five children over 20 elements with range 18..2 hide 18 and show 3, giving
        /// 19..3.
        /// </summary>
        private void ShiftRangeForward()
        {
            m_OnElementHide.Invoke(_rangeStart, rootContent.GetChild(_childHeadIndex).gameObject);

            _childHeadIndex = MathUtils.Wrap(_childHeadIndex + 1, 0, rootContent.childCount);

            _childTailIndex = MathUtils.Wrap(_childTailIndex + 1, 0, rootContent.childCount);

            _rangeStart = MathUtils.Wrap(_rangeStart + 1, 0, _totalElements);

            _rangeEnd = MathUtils.Wrap(_rangeEnd + 1, 0, _totalElements);

            var obj = rootContent.GetChild(_childTailIndex).gameObject;
            obj.name = _rangeEnd.ToString();

            m_OnElementShow.Invoke(_rangeEnd, obj);
        }

        /// <summary>
        /// Reverse of ShiftRangeForward: hides _rangeEnd on the tail child, rotates both indices
        /// back so the moved child becomes the head, then renames and shows it as the new
        /// _rangeStart.
        /// </summary>
        private void ShiftRangeBack()
        {
            m_OnElementHide.Invoke(_rangeEnd, rootContent.GetChild(_childTailIndex).gameObject);

            _childHeadIndex = MathUtils.Wrap(_childHeadIndex - 1, 0, rootContent.childCount);

            _childTailIndex = MathUtils.Wrap(_childTailIndex - 1, 0, rootContent.childCount);

            _rangeStart = MathUtils.Wrap(_rangeStart - 1, 0, _totalElements);

            _rangeEnd = MathUtils.Wrap(_rangeEnd - 1, 0, _totalElements);

            var obj = rootContent.GetChild(_childHeadIndex).gameObject;
            obj.name = _rangeStart.ToString();

            m_OnElementShow.Invoke(_rangeStart, obj);
        }

        /// <summary>
        /// Locks the other axis to ContentHead's current value so only the scroll axis moves.
        /// </summary>
        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (m_scrollType != ScrollType.Vertical)
            {
                position.y = ContentHead.anchoredPosition.y;
            }
            if (m_scrollType != ScrollType.Horizontal)
            {
                position.x = ContentHead.anchoredPosition.x;
            }

            // While dragging or paging, the delta comes from the virtual position because
            // ContentHead may itself have been relocated by a wrap; otherwise callers built
            // position from ContentHead, so the difference is the intended move.
            Vector2 anchorPointPositionDelta;

            if (m_Dragging || _isPaging)
            {
                anchorPointPositionDelta = position - _tempAnchorPosition;
                _tempAnchorPosition = position;
            }
            else
            {
                anchorPointPositionDelta = position - ContentHead.anchoredPosition;
            }

            // Bounds of all children after the move, used to size the wrap jumps.
            float leftmost = float.MaxValue;
            float rightmost = float.MinValue;
            float lowest = float.MaxValue;
            float highest = float.MinValue;

            var childrenCount = rootContent.childCount;

            for (var i = 0; i < childrenCount; i++)
            {
                RectTransform child = rootContent.GetChild(i) as RectTransform;

                child.anchoredPosition += anchorPointPositionDelta;
                


                leftmost = Math.Min(leftmost, child.anchoredPosition.x);
                rightmost = Mathf.Max(rightmost, child.anchoredPosition.x);
                
                lowest = Mathf.Min(lowest, child.anchoredPosition.y);
                highest = Mathf.Max(highest, child.anchoredPosition.y);
            }
            
            _cellRowLength = rightmost - leftmost;
            _cellColumnLength = highest - lowest;
             
            bool rangeChanged = false;

            for (var i = 0; i < childrenCount; i++)
            {
                RectTransform child = rootContent.GetChild(i) as RectTransform;

                // Children still overlapping rootContent stay put; each other child is checked
                // once per call, so a move longer than a row wraps it only one step.
                if(rootContent.IsChildOverlapping(child))
                {
                    continue;
                }

                Vector2 diff = child.position - rootContent.position;
                // The axis on which the child lies farther from rootContent's world position
                // decides the wrap; diff.x of exactly zero counts as left.
                if(Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
                {
                    if(diff.x <= 0)
                    {
                        rangeChanged |= MoveChildLeftToRight(child);
                    }
                    else
                    {
                        rangeChanged |= MoveChildRightToLeft(child);
                    }
                }
                else
                {
                    if(diff.y > 0)
                    {
                        rangeChanged |= MoveChildTopToBottom(child);
                    }
                    else
                    {
                        rangeChanged |= MoveChildBottomToTop(child);
                    }
                }
            }

            // Raised once per call, after all wraps, with the final range.
            if(rangeChanged)
            {
                // Grab new set of elements to render based on new positions
                m_OnElementRangeChanged.Invoke(_rangeStart, _rangeEnd);
            }
        }

        /// <summary>
        /// Paging takes priority over inertia; both feed SetContentAnchoredPosition every frame.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if( ! ContentHead )
            {
                return;
            }

            if(_isPaging)
            {
                bool finishPaging = false;
                // Within 1 unit of the target, the content snaps to it and the paging run ends.
                if ((_pageTarget - _tempAnchorPosition).magnitude < 1.0f)
                {
                    finishPaging = true;
                    SetContentAnchoredPosition(_pageTarget);
                }
                else
                {
                    // The SmoothDamp velocity starts at zero every frame, so each step depends
                    // only on the remaining distance and _pageSmoothTime.
                    Vector2 temp = Vector2.zero;
                    //SmoothDamper provides a smoother way of moving 2 Vector than lerp. 
                    //   -It keeps moving until it reaches expected destination: _pageTarget
                    Vector2 pos = Vector2.SmoothDamp(_tempAnchorPosition, _pageTarget, ref temp, _pageSmoothTime);                    
                    SetContentAnchoredPosition(pos);
                }

                if(finishPaging)
                {
                    _isPaging = false;
                }
            }
            else
            {
                EnsureLayoutHasRebuilt();

                // Unscaled time keeps the glide running while Time.timeScale is zero.
                float deltaTime = Time.unscaledDeltaTime;

                //Inertia
                if(!m_Dragging && m_Velocity != Vector2.zero)
                {
                    Vector2 position = ContentHead.anchoredPosition;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        if (m_Inertia)
                        {
                            // Decay is frame-rate independent: 200 units/s at rate 0.135 falls to
                            // 27 after one second whatever the frame count.
                            m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                            // Speeds under 1 unit per second are cut to zero so the glide ends.
                            if (Mathf.Abs(m_Velocity[axis]) < 1)
                            {
                                m_Velocity[axis] = 0;
                            }

                            position[axis] += m_Velocity[axis] * deltaTime;
                        }
                        else
                        {
                            m_Velocity[axis] = 0;
                        }
                    }

                    // Once both axes reach zero, the last computed position is not applied.
                    if (m_Velocity != Vector2.zero)
                    {
                        SetContentAnchoredPosition(position);
                    }
                }
            }
        }

        #region Helper Class

        /// <summary>
        /// Arguments are the first and last element index of the range after a change.
        /// </summary>
        [Serializable]
        public class ScrollVisibleRange : UnityEvent<int, int> { }

        /// <summary>
        /// Arguments are the element index and the child GameObject being hidden or shown.
        /// </summary>
        [Serializable]
        public class ScrollElementChange : UnityEvent<int, GameObject> { }

        public enum ScrollType { Horizontal, Vertical };

        #endregion
        #region Interface Implementation
        /// <summary>
        /// ICanvasElement members map to this behaviour's own transform and destroyed check.
        /// </summary>
        Transform ICanvasElement.transform
        {
            get
            {
                return transform;
            }
        }

        bool ICanvasElement.IsDestroyed()
        {
            return base.IsDestroyed();
        }
        #endregion
    }
}
