/*
 * An image resource that wraps encoded bytes and a cached Texture2D. Factories build it from a
 * file, from server bytes with a thumbnail, from raw bytes, from a download URL, or from a pattern
 * given as base64 or as bytes. Each factory sets the source path, tags, resource type and CRC.
 * Factories that decode up front store the texture and set HasLoaded. The others leave HasLoaded
 * false, so LoadedTexture decodes Data on first use. Get returns a new copy each time, while
 * Thumbnail may return the shared cached texture.
 */
using System;
using UnityEngine;
using LitJson;
using System.IO;
using System.Collections.Generic;
using CalraRio;
using Vision.Tools.Security;

namespace VisionManager.Assets.Image
{
    /// <summary>
    /// 图片资源
    /// </summary>
    public class ImageAsset : VisionManager.Assets.Assets<Texture2D>
    {
        /// <summary>
        /// The decoded texture; it holds a value only once HasLoaded is true.
        /// </summary>
        private Texture2D texture;
        /// <summary>
        /// A separate thumbnail, set only through the Thumbnail setter, which only CreateFromServer
        /// uses.
        /// </summary>
        private Texture2D _sp_thumb = null;
        public override Texture2D Thumbnail
        {
            get
            {
                if (_sp_thumb != null)
                    return _sp_thumb;
                // Without a separate thumbnail this returns the cached texture itself, not a copy,
                // so changes to it show in later Get copies.
                return LoadedTexture();
            }

            protected internal set => _sp_thumb = value;
        }
        public override Texture2D Get()
        {
            // Each call instantiates a new Texture2D from the cached one.
            return GameObject.Instantiate(LoadedTexture());
        }

        private Texture2D LoadedTexture()
        {
            if (!HasLoaded)
            {
                // LoadImage resizes the 1x1 texture to the image's size. HasLoaded is set whatever
                // LoadImage returns, so decoding is attempted only once.
                texture = new Texture2D(1, 1);
                UnityEngine.ImageConversion.LoadImage(texture, this.Data);
                texture.filterMode = FilterMode.Trilinear;
                texture.wrapMode = TextureWrapMode.Repeat;
                HasLoaded = true;
            }
            return texture;
        }

        /// <summary>
        /// 从文件创建图片引用
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="ia"></param>
        /// <returns></returns>
        public static bool CreateFromFile(string fileName, out ImageAsset ia)
        {
            // A missing file, undecodable bytes or a failed length check all end with ia set to
            // null and false returned.
            if (File.Exists(fileName))
            {
                Texture2D texture = new Texture2D(1, 1);
                var _fileData = File.ReadAllBytes(fileName);
                // Besides decoding, this re-encodes the whole texture to PNG and rejects it when
                // that encoding is exactly 122 bytes long.
                if (UnityEngine.ImageConversion.LoadImage(texture, _fileData) && UnityEngine.ImageConversion.EncodeToPNG(texture).Length != 122)
                {
                    texture.wrapMode = TextureWrapMode.Repeat;
                    texture.filterMode = FilterMode.Trilinear;

                    ia = new ImageAsset()
                    {
                        texture = texture,
                        HasLoaded = true,
                        Data = _fileData,
                        CRC = sha_1.Get_SHA1(_fileData),
                        ResourceType = ResourceType.本地资源,
                        SourcePath = fileName,
                        Tags = new List<string>() { "本地" }
                    };
                    return true;
                }
            }
            ia = null;
            return false;
        }

        /// <summary>
        /// Returns null instead of throwing when the bytes do not decode.
        /// </summary>
        public static ImageAsset CreateFromServer(Texture2D thumb, byte[] source)
        {
            Texture2D tex = new Texture2D(1, 1);
            if(UnityEngine.ImageConversion.LoadImage(tex,source))
            {
                tex.wrapMode = TextureWrapMode.Repeat;
                tex.filterMode = FilterMode.Trilinear;

                ImageAsset ia = new ImageAsset()
                {
                    SourcePath = "network",
                    Thumbnail = thumb,
                    Data = source,
                    HasLoaded = true,
                    Tags = new List<string>() { "网络" },
                    ResourceType = VisionManager.Assets.ResourceType.网络资源,
                    texture = tex
                };
                // CRC is computed after construction from the same bytes stored in Data.
                ia.CRC = sha_1.Get_SHA1(ia.Data);

                // The tags end up as 网络, network, Network, 网络, so the Chinese tag appears twice.
                ia.Tags.AddRange(new string[] { "network", "Network", "网络" });

                return ia;
            }
            return null;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        internal static bool TryFromData(byte[] imgdata,out ImageAsset ia)
        {
            // Builds the same asset as CreateFromServer but without a thumbnail, and reports
            // failure through the return value and a null ia.
            Texture2D tex = new Texture2D(1, 1);
            if (UnityEngine.ImageConversion.LoadImage(tex, imgdata))
            {
                tex.wrapMode = TextureWrapMode.Repeat;
                tex.filterMode = FilterMode.Trilinear;

                ImageAsset __ia = new ImageAsset()
                {
                    SourcePath = "network",
                    HasLoaded = true,
                    Tags = new List<string>() { "网络" },
                    ResourceType = VisionManager.Assets.ResourceType.网络资源,
                    Data = imgdata,
                    texture = tex
                };
                __ia.CRC = sha_1.Get_SHA1(__ia.Data);

                __ia.Tags.AddRange(new string[] { "network", "Network", "网络" });

                ia = __ia;
                return true;
            }
            ia = null;
            return false;
        }

        /// <summary>
        /// 从网络数据创建图片引用
        /// </summary>
        /// <param name="url"></param>
        /// <param name="downloadedData"></param>
        /// <returns></returns>
        public static ImageAsset FromNetWork(string url, byte[] downloadedData, params string[] args)
        {
            // Does not decode. HasLoaded stays false, so the bytes are first decoded on the first
            // Thumbnail, Get or size call, and args are appended as extra tags.
            ImageAsset ia = new ImageAsset
            {
                SourcePath = url,
                HasLoaded = false
            };

            ia.Tags = new List<string>() { "网络" };
            ia.ResourceType = ResourceType.网络资源;
            ia.Data = downloadedData;
            ia.CRC = sha_1.Get_SHA1(ia.Data);
            ia.Tags.AddRange(args);
            return ia;
        }

        /// <summary>
        /// 从云端图片模板创建实例
        /// </summary>
        /// <param name="name"></param>
        /// <param name="b64data"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static ImageAsset FromPattern(string name, string b64data, params string[] args)
        {
            ImageAsset ia = new ImageAsset
            {
                SourcePath = name,
                HasLoaded = false
            };

            ia.Tags = new List<string>() { "项目", "模板" };
            ia.ResourceType = ResourceType.模板资源;
            ia.B64Data = b64data;
            // Invalid base64 text throws a FormatException here, after the object is already
            // built.
            ia.Data = Convert.FromBase64String(b64data);
            // CRC is the pattern name rather than a hash, so two patterns with the same name share
            // an identifier.
            ia.CRC = name;
            ia.Tags.AddRange(args);
            return ia;
        }

        internal Vector2 GetDefaultSize()
        {
            // Keeps the aspect ratio and scales the vector to length 350; for example 800x600
            // becomes (280, 210). A zero size gives (0, 0).
            return GetOriginSize().normalized * 350;
        }

        internal Vector2 GetOriginSize()
        {
            // Get makes a full texture copy just to read the width and height.
            var t = Get();
            return new Vector2(t.width, t.height);
        }

        /// <summary>
        /// Unlike the base64 overload, this one tags the asset 本地, uses the SHA-1 of data as CRC,
        /// and leaves B64Data empty, so HasB64Data is false.
        /// </summary>
        public static ImageAsset FromPattern(string name , byte[] data,params string[] args)
        {
            ImageAsset ia = new ImageAsset
            {
                SourcePath = name,
                HasLoaded = false
            };

            ia.Tags = new List<string>() { "本地" };
            ia.ResourceType = ResourceType.模板资源;
            ia.Data = data;
            ia.CRC = sha_1.Get_SHA1(ia.Data);
            ia.Tags.AddRange(args);
            return ia;
        }
    }
}
