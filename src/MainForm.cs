/*
 * A Windows form takes paths to five texture maps and an output .gltf file. Save loads each map,
 * or a 1x1 solid bitmap for an empty field, and writes two PNGs beside the material. One packs
 * base colour with alpha, the other packs occlusion, roughness and metallic. It then writes glTF
 * 2.0 JSON that references both PNGs. Utils packs channels pixel by pixel and wraps coordinates
 * with modulo, so smaller maps tile across the output. The window height comes from Program.Config
 * and is saved back as JSON when the form closes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Text;


namespace PBR_Material_Maker
{
    public class MainForm : Form
    {
        // Base colour, alpha, occlusion, roughness and metallic maps, then the material to write.
        public readonly TextBox[] Fields = new TextBox[6];

        public MainForm()
        {
            Height = Program.Config.WindowHeight;
            Width = 560;
            var labels = new[] { "Base colour", "Alpha", "Occlusion", "Roughness", "Metallic", "Material (.gltf)" };
            for (int i = 0; i < Fields.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Left = 10, Top = 10 + i * 30 });
                Controls.Add(Fields[i] = new TextBox { Left = 120, Top = 10 + i * 30, Width = 400 });
            }
            var save = new Button { Text = "Save", Left = 120, Top = 190 };
            save.Click += (s, e) => Save();
            Controls.Add(save);
            // On close, the current height goes into Program.Config and the whole config is
            // serialized to Program.ConfigPath.
            FormClosed += (s, e) => { Program.Config.WindowHeight = Height; File.WriteAllText(Program.ConfigPath, JsonConvert.SerializeObject(Program.Config)); };
        }

        public void Save()
        {
            // An empty field stands for a solid map: white, but black for metallic.
            var maps = new Bitmap[5];
            for (int i = 0; i < maps.Length; i++)
            {
                // Index 4 is the metallic map, so only it defaults to 0.
                var value = i == 4 ? 0 : 255;
                maps[i] = Fields[i].Text == "" ? Utils.GenerateSolidColor(value, value, value) : new Bitmap(Fields[i].Text);
            }
            var material = Path.GetFullPath(Fields[5].Text);
            var name = Path.GetFileNameWithoutExtension(material);
            var stem = Path.ChangeExtension(material, null);
            var col = stem + "_col.png";
            var orm = stem + "_orm.png";
            // The base colour map supplies R, G and B, the alpha map's red channel becomes alpha,
            // and the base colour map sets the output size.
            Utils.CombineChannels(maps[0], maps[0], maps[0], maps[1]).Save(col);
            // The PNG takes occlusion's red, roughness's green and metallic's blue, sized to the
            // base colour map; a 1x1 solid map fills every pixel through modulo.
            Utils.CombineChannels(maps[2], maps[3], maps[4], maps[0].Width, maps[0].Height).Save(orm);

            // For C:\m\wood.gltf and C:\m\wood_col.png, PathRelativePathTo gives ".\wood_col.png",
            // which becomes "/wood_col.png" here and "./wood_col.png" in ImageToken.
            Func<string, ImageToken> image = png => new ImageToken(Utils.GetRelativePath(material, png).Replace('\\', '/').Substring(1));
            // Texture 1 serves both metallicRoughnessTexture and occlusionTexture, because glTF
            // reads occlusion from red and roughness and metallic from green and blue.
            var gltf = new
            {
                asset = new { version = "2.0" },
                images = new[] { image(col), image(orm) },
                textures = new[] { new SourceToken(0), new SourceToken(1) },
                materials = new[] { new {
                    name,
                    pbrMetallicRoughness = new { baseColorTexture = new IndexToken(0), metallicRoughnessTexture = new IndexToken(1) },
                    occlusionTexture = new IndexToken(1)
                } }
            };
            File.WriteAllText(material, JsonConvert.SerializeObject(gltf, Formatting.Indented));
        }
    }

    public class ProgramConfig
    {
        /// <summary>
        /// Serialized as WindowHeight; 1030 holds until another value is assigned.
        /// </summary>
        [JsonProperty]
        public int WindowHeight = 1030;
    }

    internal class Utils
    {
        /// <summary>
        /// Attribute arguments of 0 make both paths count as files, so the result is relative to
        /// the material's folder.
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "PathRelativePathTo")]
        protected static extern bool PathRelativePathTo(StringBuilder lpszDst, string from, uint attrFrom, string to, uint attrTo);

        /// <summary>
        /// Output size follows the red-source bitmap.
        /// </summary>
        public static Bitmap CombineChannels(Bitmap r, Bitmap g, Bitmap b)
        {
            return CombineChannels(r, g, b, r.Width, r.Height);
        }

        public static Bitmap CombineChannels(Bitmap r, Bitmap g, Bitmap b, int width, int height)
        {
            // This format has no alpha, so the output is opaque.
            var combinedFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;

            var combined = new Bitmap(width, height, combinedFormat);

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++){
                    // Modulo wraps coordinates: x=5 on a 2-pixel-wide map reads column 1.
                    var rChannel = r.GetPixel(x % r.Width, y % r.Height).R;
                    var gChannel = g.GetPixel(x % g.Width, y % g.Height).G;
                    var bChannel = b.GetPixel(x % b.Width, y % b.Height).B;
                    combined.SetPixel(x, y, Color.FromArgb(rChannel, gChannel, bChannel));
                }
            }
            return combined;
        }

        public static Bitmap GenerateSolidColor(int r, int g, int b)
        {
            var combinedFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;

            // One pixel is enough because the combine methods tile it over any size.
            var solidColor = new Bitmap(1, 1, combinedFormat);
            solidColor.SetPixel(0,0, Color.FromArgb(r, g, b));

            return solidColor;
        }

        public static Bitmap CombineChannels(Bitmap r, Bitmap g, Bitmap b, Bitmap a)
        {
            var width = r.Width;
            var height = r.Height;

            var combinedFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;

            var combined = new Bitmap(width, height, combinedFormat);

            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var rChannel = r.GetPixel(x % r.Width, y % r.Height).R;
                    var gChannel = g.GetPixel(x % g.Width, y % g.Height).G;
                    var bChannel = b.GetPixel(x % b.Width, y % b.Height).B;
                    // Alpha comes from the red channel of the alpha map, so a grayscale mask
                    // works.
                    var aChannel = a.GetPixel(x % a.Width, y % a.Height).R;

                    combined.SetPixel(x, y, Color.FromArgb(aChannel, rChannel, gChannel, bChannel));
                }
            return combined;
        }

        public static string GetRelativePath(string from, string to)
        {
            var builder = new StringBuilder(1024);

            // The returned bool is not checked; the result is whatever the call wrote into the
            // buffer.
            PathRelativePathTo(builder, from, 0, to, 0);

            return builder.ToString();
        }
    }

    /// <summary>
    /// Serializes as {"index": n}, the glTF texture reference.
    /// </summary>
    class IndexToken
    {
        public int index;
        public IndexToken(int index)
        {
            this.index = index;
        }
    }

    /// <summary>
    /// A glTF image entry; the constructor adds "." before the uri.
    /// </summary>
    class ImageToken
    {
        public string uri;
        public string mimeType = "image/png";
        public string name = "spaghetti";
        public ImageToken (string uri)
        {
            this.uri = "."+uri;
        }
    }

    /// <summary>
    /// A glTF texture entry that points to an image by its source index.
    /// </summary>
    class SourceToken
    {
        public int source;
        public SourceToken (int source)
        {
            this.source = source;
        }
    }
}
