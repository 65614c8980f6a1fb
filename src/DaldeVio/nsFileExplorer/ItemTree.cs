/*
 * Holds one node of the file explorer: a folder or file with its path, size, depth, open and
 * selected flags, parent link, child lists and media details. Video, Image and Audio nodes start
 * in WaitDataUpdate and become Ready when one of the UpdateData methods fills in their data.
 * SetState then redraws whichever of the three row views (lot, lof, lov) is attached. Thumbnails
 * are made on first request by GetVigneteTexture and cached, and a sprite is built from them on
 * demand; Destroy frees the generated ones.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;
using JsonFx.Json;
using RenderHeads.Media.AVProVideo;
using System;

namespace DaldeVio.nsFileExplorer
{
    public class itemTree
    {
        public enum eState { WaitDataUpdate, Ready };

        /// <summary>
        /// Row views read this through GetState to fade unloaded items; set it through SetState so
        /// attached rows refresh.
        /// </summary>
        public eState mState;
        public bool isOpen;
        public bool isSelected;
        public bool hideByFilter;

        public string name;
        public string infosName;
        public string path;
        /// <summary>
        /// Depth in the tree; LineOfTree indents by 20 units per level.
        /// </summary>
        public int deep;
        public eFileType fileType;
        public itemTree parent;
        /// <summary>
        /// mItems and mFiles are child lists, and every node starts with both empty.
        /// </summary>
        public List<itemTree> mItems = new List<itemTree>();
        public List<itemTree> mFiles = new List<itemTree>();

        public long fileSize;
        public long dateLastChange;

        /// <summary>
        /// Filled by the UpdateDataByMediaPlayer overloads; the MediaFeature overload also writes
        /// Audio data into these video fields.
        /// </summary>
        public float videoDurationMs;
        public int videoWidth;
        public int videoHeight;
        public bool videohasAudio;
        public bool videohasVideo;

        public float audioDurationMs;

        /// <summary>
        /// contenu, langue and titre start empty and are filled only for Sequence nodes, by
        /// SequenceManager in the constructor.
        /// </summary>
        public string contenu;
        public string langue;
        public string titre;

        // Thumbnail creation & callback
        public Action<itemTree> mCallback;

        /// <summary>
        /// UI targets set through the SetUI methods: mUiTextInfoName receives infosName on each
        /// data update, and mUiImage receives the thumbnail texture.
        /// </summary>
        public UnityEngine.UI.Text mUiTextInfoName;
        public Image mUiIcon;
        public RawImage mUiImage;

        /// <summary>
        /// Thumbnail cache, null until GetVigneteTexture first runs and reused after that.
        /// </summary>
        Texture2D mVignete;
        Sprite mVigneteSprite;

        /// <summary>
        /// Row views bound to this item, each optional; SetState refreshes those that are set.
        /// </summary>
        public LineOfTree lot;
        public LineOfFileList lof;
        public LineOfVigneteList lov;

        public itemTree(itemTree _parent, eFileType _fileType, string _name, string _path, long _fileSize, long _dateLastChange, int _deep, bool _isOpen, bool _isSelected, bool _hideByFilter, UnityEngine.UI.Text _uiTextInfoName = null, Action<itemTree> _callback=null)
        {

            mCallback = _callback;
            mUiTextInfoName = _uiTextInfoName;

            fileType = _fileType;
            name = _name;
            infosName = _name;
            path = _path;
            fileSize = _fileSize;
            dateLastChange = _dateLastChange;
            deep = _deep;
            isOpen = _isOpen;
            isSelected = _isSelected;
            hideByFilter = _hideByFilter;
            parent = _parent;
            // Only these media types need data read from the file, so they start in
            // WaitDataUpdate; folders, sequences and other types are Ready at once.
            mState = (fileType == eFileType.Video) || (fileType == eFileType.Image) || (fileType == eFileType.Audio) ? eState.WaitDataUpdate : eState.Ready;
            contenu = string.Empty;
            langue = string.Empty;
            titre = string.Empty;
            needToBeHardUpdated = false;

            if (fileType == eFileType.Sequence)
            {
                // Fills contenu, langue and titre from the sequence file at path during
                // construction.
                SequenceManager.ReadSequenceSettings(path, out contenu, out langue, out titre);
            }
        }

        public void Destroy()
        {
            // Only Video and Image thumbnails are textures created in GetVigneteTexture; the
            // others come from Resources.Load and are not destroyed here.
            if (mVignete != null)
            {
                if (fileType == eFileType.Image || fileType == eFileType.Video)
                {
                    GameObject.Destroy(mVignete);
                    mVignete = null;
                }
            }
        }

        public bool needToBeHardUpdated;

        /// <summary>
        /// Sets the flag that each UpdateData method clears after refreshing.
        /// </summary>
        public void NeedToBeHardUpdated()
        {
            needToBeHardUpdated = true;
        }

        public void SetUIText(UnityEngine.UI.Text uiText)
        {
            mUiTextInfoName = uiText;
            // Shows the current infosName right away; later data updates rewrite it.
            mUiTextInfoName.text = infosName;
        }

        public void SetUIIcon(Image uiIcon)
        {
            mUiIcon = uiIcon;
        }

        public void SetUIImage(RawImage uiImage)
        {
            mUiImage = uiImage;
            // This call creates the thumbnail if needed. GetVigneteTexture has already set
            // mUiImage.texture to the same texture, so this line assigns it a second time.
            mUiImage.texture = GetVigneteTexture();
        }

        public Texture2D GetVigneteTexture()
        {
            if (mVignete == null)
            {
                // Video and Image get a blank ARGB32 texture without mipmaps, sized from
                // FileExplorerVigneteSize; the other types use textures loaded from Resources.
                switch (fileType)
                {
                    case eFileType.Sequence:
                        mVignete = Resources.Load<Texture2D>("Textures/NewUI2017/FileExplorer/vignete_sequence");
                        break;
                    case eFileType.Audio:
                        mVignete = Resources.Load<Texture2D>("Textures/NewUI2017/FileExplorer/vignete_sound");
                        break;
                    case eFileType.Video:
                    case eFileType.Image:
                        mVignete = new Texture2D((int)(MimeVex.Settings.FileExplorerVigneteSize.x), (int)(MimeVex.Settings.FileExplorerVigneteSize.y), TextureFormat.ARGB32, false);
                        break;
                    case eFileType.Error: mVignete = Resources.Load<Texture2D>("Textures/NewUI2017/FileExplorer/vignete_file"); break;
                    default: mVignete = Resources.Load<Texture2D>("Textures/NewUI2017/FileExplorer/vignete_file"); break;
                }
            }

            // Every call re-binds the attached RawImage to the cached texture.
            if (mUiImage != null)
            {
                mUiImage.texture = mVignete;
            }

            return mVignete;
        }

        public Sprite GetVigneteSprite()
        {
            Texture2D t = GetVigneteTexture();
            if (mVigneteSprite == null)
            {
                // The sprite covers the whole texture with a centred pivot. It is built only once,
                // so it stays tied to the texture that existed at that moment.
                mVigneteSprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            }
            return mVigneteSprite;
        }

        public void SetOpen(bool open)
        {
            isOpen = open;
        }

        public void Select(bool select)
        {
            isSelected = select;
        }

        public void Process()
        {
        }

        public void SetState(eState st)
        {
            // The state is stored before the rows redraw, because their UpdateDisplay reads
            // GetState to pick the text alpha.
            mState = st;
            if (lot != null)
            {
                lot.UpdateDisplay();
            }
            if (lof != null)
            {
                lof.UpdateDisplay();
            }
            if (lov != null)
            {
                lov.UpdateDisplay();
            }
        }

        public eState GetState()
        {
            return mState;
        }

        public void UpdateData()
        {
            // Each update method invokes mCallback before rewriting infosName, so the callback
            // still sees the old label.
            if(mCallback != null)
            {
                mCallback(this);
            }

            // This update resets the label to the bare name.
            infosName = name;

            if (mUiTextInfoName != null)
            {
                mUiTextInfoName.text = infosName;
            }

            needToBeHardUpdated = false;

            // Called last so the rows redraw only after all fields and the label are set.
            SetState(eState.Ready);
        }

        public void UpdateDataByMediaPlayerIfVideoError()
        {
            // A video that failed to open keeps zeroed metadata but still becomes Ready, so its
            // row stops fading.
            videoDurationMs = 0;
            videoWidth = 0;
            videoHeight = 0;
            videohasAudio = false;
            videohasVideo = false;

            if (mCallback != null)
            {
                mCallback(this);
            }

            infosName = name;
            if (mUiTextInfoName != null)
            {
                mUiTextInfoName.text = infosName;
            }
            needToBeHardUpdated = false;
            SetState(eState.Ready);
        }

        public void UpdateDataByMediaPlayer(MediaPlayer mp)
        {
            // Reads metadata from an AVPro MediaPlayer's Info; the duration is in milliseconds.
            videoDurationMs = mp.Info.GetDurationMs();
            videoWidth = mp.Info.GetVideoWidth();
            videoHeight = mp.Info.GetVideoHeight();

            videohasAudio = mp.Info.HasAudio();
            videohasVideo = mp.Info.HasVideo();

            if (mCallback != null)
            {
                mCallback(this);
            }

            infosName = name;
            if (mUiTextInfoName != null)
            {
                mUiTextInfoName.text = infosName;
            }
            needToBeHardUpdated = false;
            SetState(eState.Ready);
        }

        public void UpdateDataByMediaPlayer(Texture2D tex)
        {
            // Images get the fixed clip duration from settings and have both audio and video flags
            // off.
            videoDurationMs = MimeVex.Settings.ImageClipDurationMS;
            videoWidth = tex.width;
            videoHeight = tex.height;

            videohasAudio = false;
            videohasVideo = false;

            if (mCallback != null)
            {
                mCallback(this);
            }

            // The label gains the size: "photo.png" with a 1920 by 1080 texture gives "photo.png
            // [1920 x 1080]".
            infosName = name + "  [" + videoWidth + " x " + videoHeight + "]";
            if (mUiTextInfoName != null)
            {
                mUiTextInfoName.text = infosName;
            }
            needToBeHardUpdated = false;
            SetState(eState.Ready);
        }

        public void UpdateDataByMediaPlayer(MediaFeature mf)
        {
            // Reads cached metadata instead of opening the file. Video and Audio expect a
            // MediaFeatureVideo and Image expects a MediaFeatureImage, since the as-cast yields
            // null for any other subclass. Other types leave the media fields unchanged.
            switch (mf.fileType)
            {
                case eFileType.Video:
                case eFileType.Audio:
                    videoDurationMs = (mf as MediaFeatureVideo).duration;
                    videoWidth = (mf as MediaFeatureVideo).width;
                    videoHeight = (mf as MediaFeatureVideo).height;
                    videohasAudio = (mf as MediaFeatureVideo).hasAudio;
                    videohasVideo = (mf as MediaFeatureVideo).hasVideo;
                    break;
                case eFileType.Image:
                    videoDurationMs = MimeVex.Settings.ImageClipDurationMS;
                    videoWidth = (mf as MediaFeatureImage).width;
                    videoHeight = (mf as MediaFeatureImage).height;
                    videohasAudio = false;
                    videohasVideo = false;
                    break;
            }

            if (mCallback != null)
            {
                mCallback(this);
            }

            // The size suffix is added for every type here, audio included.
            infosName = name + "  [" + videoWidth + " x " + videoHeight + "]";
            if (mUiTextInfoName != null)
            {
                mUiTextInfoName.text = infosName;
            }
            needToBeHardUpdated = false;
            SetState(eState.Ready);
        }
    }   
}
