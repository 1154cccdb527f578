using System;
using UnityEngine;

namespace Belsavel.DisplayNotice
{
    public class MandatoryNoticeViewController
    {
        private MandatoryNoticeMessage _notice;

        public void SetNoticeMessage(INoticeMessage inputMessage)
        {
            _notice = inputMessage as MandatoryNoticeMessage;
        }

        public void OpenNoticeUrl()
        {
            if (_notice != null && false == String.IsNullOrEmpty(_notice.url))
            {
                Application.OpenURL(_notice.url);
            }
        }
    }
}
