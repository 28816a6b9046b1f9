/*
 * The abstract base for resources of type T. Subclasses supply Get and Thumbnail. Shared
 * properties carry the raw bytes, an optional base64 copy, an identifier in CRC, tags and the
 * source path. HasLoaded lets subclasses decode lazily.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VisionManager.Assets
{
    /// <summary>
    /// 资源基类
    /// </summary>
    public abstract class Assets<T>
    {
        public abstract Texture2D Thumbnail { get; protected internal set; }

        public abstract T Get();

        public ResourceType ResourceType { get; set; }

        public virtual string CRC { get; set; }

        public string SourcePath { get; set; }

        protected bool HasLoaded { get; set; }

        public List<string> Tags { get; set; }

        public byte[] Data { get; set; }

        public string B64Data { get; set; }

        /// <summary>
        /// True only when B64Data is neither null nor empty.
        /// </summary>
        public bool HasB64Data
        {
            get { return !string.IsNullOrEmpty(B64Data); }
        }
    }
}
