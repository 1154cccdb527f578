/*
 * Gathers notices from game context updates and shows them when the app enters the map. Each
 * update for this model's key appends every entry that is an INoticeMessage to a pending list.
 * Entering the map presents the whole list in the background. Present picks the controller class
 * by the name each notice gives and hands it the notice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Game;
using Belsavel.UI;

namespace Belsavel.DisplayNotice
{
    public class DisplayNotices : GameContextModel<DisplayNoticesMessage, DisplayNotices>
    {
        private List<INoticeMessage> _pendingNotices = new List<INoticeMessage>();

        void Awake()
        {
            GameContextController.OnGameContextUpdated += HandleGameContextUpdated;
            ApplicationController.OnApplicationDidEnterMap += PresentPendingNotices;
        }

        protected override void OnDestroy()
        {
            GameContextController.OnGameContextUpdated -= HandleGameContextUpdated;
            ApplicationController.OnApplicationDidEnterMap -= PresentPendingNotices;
            base.OnDestroy();
        }

        private void HandleGameContextUpdated(Dictionary<string, object> updatedKeys)
        {
            if (!updatedKeys.ContainsKey(propertyName) || Data == null || Data.displayNotices == null)
            {
                return;
            }

            foreach (object notice in Data.displayNotices)
            {
                // Entries of other types are skipped.
                INoticeMessage noticeMessage = notice as INoticeMessage;
                if (noticeMessage != null)
                {
                    _pendingNotices.Add(noticeMessage);
                }
            }
        }

        public void PresentPendingNotices()
        {
            // Copying and clearing first means each notice is presented once per batch, and the
            // list may change while presenting.
            List<INoticeMessage> notices = new List<INoticeMessage>(_pendingNotices);
            _pendingNotices.Clear();
            foreach (INoticeMessage notice in notices)
            {
                Present(notice, ViewPresentation.Background);
            }
        }

        public static bool Present(INoticeMessage notice, ViewPresentation type)
        {
            // Type.GetType with a name that has no assembly searches only the calling assembly and
            // mscorlib. The class also needs a parameterless constructor for
            // Activator.CreateInstance.
            Type controllerType = Type.GetType(notice.ControllerNamespaceAndClassName);
            INoticeViewController controller = controllerType != null ? Activator.CreateInstance(controllerType) as INoticeViewController : null;
            if (controller == null)
            {
                Debug.LogWarning("DisplayNotices: no notice controller " + notice.ControllerNamespaceAndClassName);
                return false;
            }

            controller.SetNoticeMessage(notice);
            controller.Present(type);
            return true;
        }
    }
}
