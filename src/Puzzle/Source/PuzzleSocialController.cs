/*
 * Shows a friend-picker dialog. The caller supplies loadData to fill the profile list, prefab
 * names for each orientation, and send and invite callbacks. PuzzleSocialView binds this
 * controller to the collection view when the dialog begins to show. Each row gets a
 * PuzzleSocialRowController that reports checkbox changes back by index into a shared selection
 * set, and sending turns that set into Fbuids for sendAction. Friend-list context changes and
 * social changes clear both the data and the selection. A rotation hides the dialog without
 * animation and presents it again on dismiss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Social;
using Belsavel.UI;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.Core.GameContext;

namespace Belsavel.Puzzle
{
    public class PuzzleSocialController : ICollectionElementDataProvider<IFBUserProfile>, ICollectionElementCallbackSubscriber, ICollectionViewDataProvider, IViewEventSubscriber, IViewShowBeginSubscriber, IViewHideBeginSubscriber, IViewDismissSubscriber
    {
        /// <summary>
        /// Called with a new empty list to fill, once each time the cache is empty. It must be set
        /// before anything reads _Data.
        /// </summary>
        public Action<List<IFBUserProfile>> loadData;
        public string prefabName;
        public string landscapePrefabName;
        public string rowPrefabName;
        public string landscapeRowPrefabName;
        public Action<List<string>> sendAction;
        public Action inviteAction;
        List<IFBUserProfile> _data;
        PuzzleSocialView _socialView;
        Dialog _dialog;
        private bool _isRotating = false;

        public Vector2 cellSize;

        /// <summary>
        /// Selections are stored as indices into _Data rather than as profiles, so they only hold
        /// for the current list. Clear empties the selection together with the data.
        /// </summary>
        HashSet<int> _selectedIndices = new HashSet<int>();

        List<IFBUserProfile> _Data
        {
            get
            {
                if( _data == null )
                {
                    _data = new List<IFBUserProfile>();
                    loadData( _data );
                }
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        /// <summary>
        /// Queues ShowView with the presentation manager. There is no polling here, unlike the
        /// inbox.
        /// </summary>
        public static void Present(PuzzleSocialController controller, ViewPresentation presentationType)
        {
            ViewPresentationManager.Instance.Push(controller.ShowView, presentationType, 0);
        }

        /// <summary>
        /// The view is configured at show begin, and events are subscribed before Show. _dialog is
        /// set first because OnDeviceOrientationChanged and OnViewDismiss read it.
        /// </summary>
        private void ShowView()
        {
            string layoutType = DeviceUtils.IsGamePortraitOrientation() ? prefabName : landscapePrefabName;
            ViewManagerExtensions.Create<Dialog>(ViewManagerRegistry.MainViewManager, layoutType, (dialog) =>
            {
                _dialog = dialog;
                _dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                _socialView = _dialog.gameObject.GetComponent<PuzzleSocialView>();
                _dialog.SubscribeToViewEvents(this);
                _dialog.Show();                
                AddListeners();
            });
        }

        /// <summary>
        /// Reading _Data here can call loadData. Every loaded profile becomes a row; there is no
        /// display cap.
        /// </summary>
        public int GetElementsCount()
        {
            return _Data.Count;
        }

        public string GetElementName(int index)
        {
            return DeviceUtils.IsGamePortraitOrientation() ? rowPrefabName : landscapeRowPrefabName;
        }

        public string GetStandinName(int index)
        {
            return "----------";
        }

        public Size GetElementSize(int index)
        {
            return new Size(_socialView.Layout.cellSize.x, _socialView.Layout.cellSize.y);
        }

        public Size GetElementMinSize(int index)
        {
            return new Size(_socialView.Layout.cellSize.x, _socialView.Layout.cellSize.y);
        }

        public int GetElementFlexibleWidth(int index)
        {
            return 0;
        }

        public int GetElementFlexibleHeight(int index)
        {
            return 0;
        }

        /// <summary>
        /// After the row is configured, its checkbox is set from _selectedIndices. This way it
        /// shows the stored selection rather than whatever state the view had before.
        /// </summary>
        public void OnSetupElement(ICollectionViewElement element)
        {
            PuzzleSocialRowView view = element as PuzzleSocialRowView;
            if(view == null)
            {
                return;
            }

            int index = view.Index;
            IFBUserProfile profile = GetElementData(index);
            if(profile == null)
            {
                return;
            }

            view.Configure(new PuzzleSocialRowController() { 
                parentController = this, 
                profile = profile, 
                index = index
            });
            view.ToggleCheckbox(_selectedIndices.Contains(index));
        }

        public void OnCleanupElement(ICollectionViewElement element)
        {

        }

        /// <summary>
        /// Returns null for an index at or past the end; OnSetupElement then skips the row.
        /// </summary>
        public IFBUserProfile GetElementData(int index)
        {
            if (index < _Data.Count)
            {
                return _Data[index];
            }
            return null;
        }

        private void AddListeners()
        {
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;
        }

        private void RemoveListeners()
        {
            DeviceOrientationEventManager.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
        }

        /// <summary>
        /// Rotation is handled through dismiss: the dialog gets DialogHideWithoutAnimation, and the
        /// flag makes OnViewDismiss present it again.
        /// </summary>
        private void OnDeviceOrientationChanged()
        {
            _dialog.GetOrAddComponent<DialogHideWithoutAnimation>();
            _isRotating = true;
        }

        public void OnViewShowBegin(GameObject view)
        {
            if(_socialView != null)
            {
                _socialView.Configure( this );                
            }
        }

        public void OnViewHideBegin(GameObject view)
        {
            RemoveListeners();
        }

        /// <summary>
        /// Removes the queued ShowView entry and detaches from view events. If the dismiss came
        /// from a rotation, the dialog is presented again immediately with the prefab for the new
        /// orientation.
        /// </summary>
        public void OnViewDismiss(GameObject view)
        {
            if (ViewPresentationManager.Instance != null)
            {
                ViewPresentationManager.Instance.Remove(ShowView);
            }
            _dialog.UnsubscribeToViewEvents(this);
            if (_isRotating)
            {
                Present(this, ViewPresentation.Immediate);
                _isRotating = false;
            }
        }

        /// <summary>
        /// Updates the selection, then turns select-all on only when every row is selected. With 5
        /// rows, selecting the fifth makes 5 == 5, so it turns on. Unchecking one makes 4 != 5, so
        /// it turns off.
        /// </summary>
        public void RowSelected(int index, bool selected)
        {
            if( selected )
            {
                _selectedIndices.Add( index );
            }
            else
            {
                _selectedIndices.Remove( index );
            }

            _socialView.ToggleSelectAll( _selectedIndices.Count == _Data.Count );
        }

        /// <summary>
        /// Checking adds every index from 0 to Count - 1. Unchecking clears the selection only if
        /// all rows were selected. So when select-all turns off with 4 of 5 rows selected, as after
        /// RowSelected unticks it, those 4 stay selected and no checkbox changes.
        /// </summary>
        public void SelectAllTapped(PuzzleSocialRowView[] rows, bool selected)
        {
            if (selected || (!selected && _selectedIndices.Count == _Data.Count))
            {
                if( selected )
                {
                    for (int i = 0; i < _Data.Count; i++)
                    {
                        _selectedIndices.Add( i );
                    }
                }
                else
                {
                    _selectedIndices.Clear();
                }

                // The rows come from the view, including inactive children, so every row view
                // present gets the new checkbox state.
                foreach (PuzzleSocialRowView row in rows)
                {
                    row.ToggleCheckbox( selected );
                }
            }
        }

        /// <summary>
        /// Fbuids are collected in HashSet enumeration order, which need not be row order. With
        /// nothing selected, sendAction is not called.
        /// </summary>
        public void SendButtonTapped()
        {
            List<string> fbuids = new List<string>();
            foreach( int index in _selectedIndices )
            {
                fbuids.Add( _Data[index].Fbuid );
            }

            if( fbuids.Count > 0 )
            {
                if( sendAction != null )
                {
                    sendAction( fbuids );
                }
            }
        }

        public void InviteButtonTapped()
        {
            if( inviteAction != null )
            {
                inviteAction();
            }
        }

        /// <summary>
        /// Clears the data and the selection together, so stored indices never point into a newly
        /// loaded list.
        /// </summary>
        public void Clear()
        {
            _data = null;
            _selectedIndices.Clear();
        }

        public bool HasData()
        {
            return !_Data.IsEmpty<IFBUserProfile>();
        }
    }

    /// <summary>
    /// Per-row link back to the parent. It carries the row's index so checkbox changes land in the
    /// parent's selection set.
    /// </summary>
    public class PuzzleSocialRowController
    {
        public PuzzleSocialController parentController;
        public IFBUserProfile profile;
        public int index;
    
        public void RowSelected(bool selected)
        {
            parentController.RowSelected( index, selected );
        }
    }

    /// <summary>
    /// Row view that shows a friend's picture and full name and reports its checkbox to the row
    /// controller.
    /// </summary>
    public class PuzzleSocialRowView : MonoBehaviour, IConfigurable<PuzzleSocialRowController>, ICollectionViewElement
    {
        [SerializeField] private Image _image;
        [SerializeField] private UnityEngine.UI.Toggle _checkbox;
        [SerializeField] private FontController _friendName;

        public int Index
        {
            get;
            set;
        }

        private PuzzleSocialRowController _controller;

        public void Configure(PuzzleSocialRowController controller)
        {
            _controller = controller;

            StartCoroutine( FacebookHelper.Instance.DownloadProfileImageForFbuid( _controller.profile.Fbuid, "large", _image, null ) );
            
            _friendName.text = _controller.profile.Fullname;
        }

        /// <summary>
        /// Reads isOn after the toggle has changed and forwards the new state for this row's index.
        /// </summary>
        public void OnCheckboxSelected()
        {          
            _controller.RowSelected( _checkbox.isOn );
        }

        public void ToggleCheckbox(bool selected)
        {
            _checkbox.isOn = selected;
        }
    }

    /// <summary>
    /// The friend-picker view binds the controller to the collection view and listens for
    /// friend-list and social changes until it is destroyed. It shows or hides the panels and
    /// buttons depending on whether any friends loaded.
    /// </summary>
    public class PuzzleSocialView : MonoBehaviour, IConfigurable<PuzzleSocialController>
    {
        [SerializeField] private GameObject _dataView;
        [SerializeField] private GameObject _noDataView;
        [SerializeField] private UnityEngine.UI.Toggle _selectAllToggle;
        [SerializeField] private Button _sendButton;
        [SerializeField] private CollectionView _collectionView;
        [SerializeField] private GridLayoutGroup _layout;

        public GridLayoutGroup Layout
        {
            get { return _layout; }
        }

        private PuzzleSocialController _controller;

        void OnDestroy()
        {
            GameContextController.OnGameContextUpdated -= HandleGameContextUpdated;
            FBGiftingModel.SocialChanged -= OnSocialChanged;           
        }

        public void Configure(PuzzleSocialController controller)
        {
            _controller = controller;

            _collectionView.ElementCallbackSubscriber = _controller;
            _collectionView.DataProvider = _controller;
            GameContextController.OnGameContextUpdated += HandleGameContextUpdated;
            FBGiftingModel.SocialChanged += OnSocialChanged;

            // The select-all toggle is turned on here, before UpdateDataViews loads and reloads
            // the rows.
            ToggleSelectAll( true );
            UpdateDataViews();
        }

        public void OnSelectAllTapped()
        {
            // Passes every row view under the collection, inactive ones included, along with the
            // toggle's current state.
            _controller.SelectAllTapped(_collectionView.GetComponentsInChildren<PuzzleSocialRowView>(true), _selectAllToggle.isOn);
        }

        public void OnSendButtonTapped()
        {
            _controller.SendButtonTapped();
        }

        public void OnInviteButtonTapped()
        {
            _controller.InviteButtonTapped();
        }

        /// <summary>
        /// The controller is cleared only when one has been bound. UpdateDataViews then reloads
        /// through loadData.
        /// </summary>
        void OnSocialChanged()
        {
            if (_controller != null)
            {
                _controller.Clear();
            }
            UpdateDataViews();
        }

        /// <summary>
        /// With no friends loaded, the select-all toggle and send button are hidden along with the
        /// data panel, so neither can be used on an empty list.
        /// </summary>
        private void UpdateDataViews()
        {
            if( _controller.HasData() )
            {
                _dataView.SetActive(true);
                if( _collectionView != null )
                {
                    _collectionView.ReloadData();
                }
                _noDataView.SetActive( false );
                _selectAllToggle.gameObject.SetActive( true );
                _sendButton.gameObject.SetActive( true );
            }
            else
            {
                _dataView.SetActive( false );
                _noDataView.SetActive( true );
                _selectAllToggle.gameObject.SetActive( false );
                _sendButton.gameObject.SetActive( false );
            }
        }

        public void ToggleSelectAll(bool selected)
        {
            _selectAllToggle.isOn = selected;
        }

        /// <summary>
        /// Ignores null key sets. Only updates that carry "FacebookFriendsPlayingGame" reload the
        /// list.
        /// </summary>
        void HandleGameContextUpdated(Dictionary<string, object> keys)
        {
            if( keys != null )
            {
                if( keys.ContainsKey("FacebookFriendsPlayingGame") )
                {
                    OnSocialChanged();
                }
            }
        }
    }
}
