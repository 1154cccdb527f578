/*
 * A read-only IPackage view over a PackageMessage that forwards its name, priority and minimum
 * level.
 */
using System;
using System.Collections.Generic;

namespace Belsavel.Core
{
    [Serializable]
    public class Package : IPackage
    {
        private PackageMessage packageMessage;

        public Package(PackageMessage packageMessage)
        {
            this.packageMessage = packageMessage;
        }

        /// <summary>
        /// A missing bundle list gives a fresh empty list on each read, so items added to it are
        /// not kept.
        /// </summary>
        public IList<string> Bundles
        {
            get
            {
                return packageMessage.bundles == null ? new List<string>() : packageMessage.bundles;
            }
        }
        public string Name
        {
            get { return packageMessage.name; }
        }
        public int Priority
        {
            get { return packageMessage.priority; }
        }
        public int MinLevel
        {
            get { return packageMessage.minLevel; }
        }
    }
}
