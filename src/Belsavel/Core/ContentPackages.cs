/*
 * Exposes a package list received as a protobuf message through a game-context model, and returns
 * an empty list whenever the shared instance has no data yet.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core {
    public class ContentPackages : GameContextModel<ContentPackagesMessage, ContentPackages>
    {
        public ContentPackages()
        {
        }
        
        public List<PackageMessage> Packages {
            get {
                return IsAvailable() == false ? new List<PackageMessage>() : Data.packages;
            }
        }

        /// <summary>
        /// Judged on the shared Singleton instance, not on this object; it reads false until that
        /// instance exists and holds data.
        /// </summary>
        public static bool IsAvailable() {
            return Singleton<ContentPackages>.IsInstantiated()
                && Singleton<ContentPackages>.Instance.HasData();
        }

    }

    [ProtoContract]
    public class ContentPackagesMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public List<PackageMessage> packages;
    }
}
