/*
 * Serializable record describing one asset: its name and path, the bundle that holds it and where
 * that bundle lives, a content version and an MD5 digest.
 */
using System;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Core {
    [Serializable]
    public class AssetMetaInfo
    {
        public string assetName;
        public string assetPath;
        public string bundleName;
        public string bundleLocation;
        public Version contentVersion;
        /// <summary>
        /// The array reference passed in is stored as is, so later changes to the caller's array
        /// show here.
        /// </summary>
        public Byte[] md5;
        
        public AssetMetaInfo(string assetName, string assetPath, string bundleName, string bundleLocation, Version contentVersion, Byte[] md5) 
        {
            this.assetName = assetName;
            this.assetPath = assetPath;
            this.bundleName = bundleName;
            this.bundleLocation = bundleLocation;
            this.contentVersion = contentVersion;
            this.md5 = md5;
        }
    }
}
