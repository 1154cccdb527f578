/*
 * Attribute carrying a list of drawer names given at the point of use.
 */
using System;

namespace Belsavel.Core
{
    public class MultiplePropertyDrawerAttribute : Attribute
    {
        public MultiplePropertyDrawerAttribute(params string[] drawerNames)
        {
            DrawerNames = drawerNames;
        }

        public string[] DrawerNames { get; private set; }
    }
}
