/*
 * Runs the app on a MainForm and holds the shared settings that the form and the tests read.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace PBR_Material_Maker
{
    static class Program
    {
        public static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProgramConfig.json");

        /// <summary>
        /// Read once when Program is first used; a missing file gives default settings.
        /// </summary>
        public static ProgramConfig Config = File.Exists(ConfigPath)
            ? JsonConvert.DeserializeObject<ProgramConfig>(File.ReadAllText(ConfigPath))
            : new ProgramConfig();

        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
