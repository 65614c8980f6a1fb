/*
 * Builds, stores and reloads thumbnail images for media files through `CacheSystem.Cache`, keyed
 * by "Thumb_" plus the media's full path. `AddThumb` scales a source texture to the size of a
 * caller-supplied destination texture via `TextureToThumbBuffer`, loads those raw bytes, encodes
 * them as PNG, and writes the result to the cache. `ExistThumb` asks the cache whether the entry
 * matches the file's last write time. Both `GetThumb` overloads decode the cached PNG into a
 * texture.
 */
using UnityEngine;

public class ThumbItem
{

    public ThumbItem()
    {


    }
}

public class ThumbsManager
{
    public ThumbsManager()
    {


    }

    public static void Init()
    {
    }

    public static Texture2D AddThumb(Texture2D tex, string mediaFullPathname, Texture2D texVignetteDest)
    {
        if (texVignetteDest == null)
        {
            return null;
        }

        int textureWidth = texVignetteDest.width;
        int textureHeight = texVignetteDest.height;
        // The buffer holds A,R,G,B bytes per pixel, width*height*4 in total. For
        // `LoadRawTextureData` to accept it, the destination must use a matching 32-bit ARGB
        // format with no mipmap data beyond that size.
        byte[] data = TextureToThumbBuffer(textureWidth, textureHeight, tex);

        texVignetteDest.LoadRawTextureData(data);
        texVignetteDest.Apply();

        byte[] bytes_vignette = texVignetteDest.EncodeToPNG();

        CacheSystem.Cache.AddItem("Thumb_" + mediaFullPathname, mediaFullPathname, bytes_vignette);
        // `SaveItemsData` runs after each add, so every thumbnail written also persists the
        // cache's item data.
        CacheSystem.Cache.SaveItemsData();

        return texVignetteDest;
    }

    public static bool ExistThumb(string mediaFullPathname)
    {
        // Unlike `GetThumb`, which only checks that the key exists, this also compares the stored
        // write time with the media file's, so an edited file reports false.
        return CacheSystem.Cache.HasItemWithSameLastWriteTime("Thumb_" + mediaFullPathname, mediaFullPathname);
    }

    public static Texture2D GetThumb(string mediaFullPathname)
    {
        if (CacheSystem.Cache.HasItem("Thumb_" + mediaFullPathname))
        {
            byte[] bytes_vignette = CacheSystem.Cache.GetItemBytes("Thumb_" + mediaFullPathname);
            // The 10x10 size is only a placeholder: `LoadImage` resizes the texture to the decoded
            // PNG's dimensions.
            Texture2D tex = new Texture2D(10, 10);
            tex.LoadImage(bytes_vignette);
            return tex;
        }
        else
        {
            return null;
        }
    }

    public static Texture2D GetThumb(string mediaFullPathname, Texture2D texVignetteDest)
    {
        if (CacheSystem.Cache.HasItem("Thumb_" + mediaFullPathname))
        {
            byte[] bytes_vignette = CacheSystem.Cache.GetItemBytes("Thumb_" + mediaFullPathname);
            // `LoadImage` replaces the destination's size and contents with those of the cached
            // PNG, so the caller's texture may come back at a different size.
            texVignetteDest.LoadImage(bytes_vignette);

            return texVignetteDest;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns w*h*4 bytes. Both flags are false here, so the active path fits the source inside w
    /// x h while keeping its aspect ratio, fills the remainder with black bars, and nearest-samples
    /// pixels from `GetPixels32`. A source or target with zero height would make the ratios divide
    /// by zero.
    /// </summary>
    public static byte[] TextureToThumbBuffer(int w, int h, Texture2D tex)
    {
        bool cropImage = false;
        bool useTrim = false;

        byte[] data = new byte[w * h * 4];

        Color32[] pixels = null;

        if (!cropImage)
        {
            pixels = tex.GetPixels32();
        }

        float dX, dY;
        float dekX = 0f, dekY = 0f;

        if (cropImage)
        {
            float tex_ratio = (float)tex.width / (float)tex.height;
            float vis_ratio = (float)w / (float)h;
            float trim_ratio = tex_ratio / vis_ratio;

            if (tex_ratio > vis_ratio)
            {
                dekY = 0f;
                dekX = ((float)tex.width - ((float)tex.width / trim_ratio)) / 2f / (float)tex.width;
            }
            else
            {
                dekY = ((float)tex.height - ((float)tex.height * trim_ratio)) / 2f / (float)tex.height;
                dekX = 0f;
            }

            dX = (1f - dekX * 2f) / (float)w;
            dY = (1f - dekY * 2f) / (float)h;
        }
        else
        {
            float tex_ratio = (float)tex.width / (float)tex.height;
            float vis_ratio = (float)w / (float)h;

            float trim_ratio = tex_ratio / vis_ratio;

            if (useTrim)
            {
                if (tex_ratio > vis_ratio)
                {
                    dekY = 0f;
                    dekX = ((float)tex.width - ((float)tex.width / trim_ratio)) / 2f;
                }
                else
                {
                    dekY = ((float)tex.height - ((float)tex.height * trim_ratio)) / 2f;
                    dekX = 0f;
                }

                dX = ((float)tex.width - dekX * 2f) / (float)w;
                dY = ((float)tex.height - dekY * 2f) / (float)h;
            }
            else
            {
                // FIXE

                float tw = 0f;
                float th = 0f;

                // Letterbox case. Example: a 1920x1080 source (ratio 1.78) into 160x120 (ratio
                // 1.33) gives tw=160, th=90 and dekY=15. Rows 0-14 and 105-119 are black, and
                // dX=dY=12, so one source pixel in every 12 is taken.
                if (tex_ratio > vis_ratio)
                {
                    tw = (float)w;
                    th = (float)w / tex_ratio;

                    dekX = 0f;
                    dekY = ((float)h - th) / 2f;
                }
                else
                {
                    // Pillarbox case. Example: a 1080x1080 source into 160x120 gives tw=120 and
                    // dekX=20, so columns 20-139 carry the image, sampled every 9 source pixels.
                    tw = ((float)h) * tex_ratio;
                    th = ((float)h);

                    dekX = ((float)w - tw) / 2f;
                    dekY = 0f;
                }

                dX = (float)tex.width / tw;
                dY = (float)tex.height / th;
                
            }
        }

        int i = 0;
        if (useTrim)
        {
            float
                    tex_y = dekY;

            for (int y = 0; y < h; y++)
            {
                float
                        tex_x = dekX;
                for (int x = 0; x < w; x++)
                {
                    Color32 pix;

                    if (cropImage)
                    {
                        pix = tex.GetPixelBilinear(tex_x, tex_y);
                    }
                    else
                    {
                        pix = pixels[((int)tex_y * tex.width) + (int)tex_x];

                    }

                    data[i + 0] = 255; // A
                    data[i + 1] = pix.r; // R
                    data[i + 2] = pix.g; // G
                    data[i + 3] = pix.b; // B

                    tex_x = tex_x + dX;
                    i += 4;
                }

                tex_y = tex_y + dY;
            }
        }
        else
        {
            float
                tex_y = 0f;

            i = 0;

            for (int y = 0; y < h; y++)
            {
                // The bounds are compared as floats, so a fractional dekY still splits the rows
                // cleanly into bar rows and image rows.
                if (y >= dekY && y < (h - dekY))
                {
                    float tex_x = 0f;
                    for (int x = 0; x < w; x++)
                    {
                        Color32 pix = Color.black;

                        if (x >= dekX && x < (w - dekX))
                        {
                            if (cropImage)
                            {
                                pix = tex.GetPixelBilinear(tex_x, tex_y);
                            }
                            else
                            {
                                pix = pixels[((int)tex_y * tex.width) + (int)tex_x];

                            }

                            // `tex_x` advances only on image columns, so sampling starts at source
                            // column 0 where the left bar ends.
                            tex_x = tex_x + dX;

                        }
                        // Alpha is forced to 255, so thumbnails are opaque whatever the source
                        // alpha, and bar pixels are opaque black.
                        data[i + 0] = 255; // A
                        data[i + 1] = pix.r; // R
                        data[i + 2] = pix.g; // G
                        data[i + 3] = pix.b; // B

                        i += 4;
                    }

                    // `tex_y` advances only on image rows, so the first image row below the top
                    // bar samples source row 0.
                    tex_y = tex_y + dY;
                }
                else
                {
                    // Bandes noires
                    for (int x = 0; x < w; x++)
                    {
                        Color32 pix = Color.black;
                        data[i + 0] = 255; // A
                        data[i + 1] = pix.r; // R
                        data[i + 2] = pix.g; // G
                        data[i + 3] = pix.b; // B
                        i += 4;
                    }
                }
            }
        }

        return data;
    }
}
