using System;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using PerfectGameEngine;
using SteamManaged;

namespace TheGame
{
#if WINDOWS || XBOX
    static class Program
    {
        // Steam app id placeholder
        private const int SteamAppId = 0;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            ManifestoGame manifesto = null;
            try
            {
                CultureInfo cultureInfo = new CultureInfo("");
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                String logFile = "log.txt";
                Logger.Instance.setup(logFile);
                Logger.Instance.log("Game started.");
                Logger.Instance.log("Current culture: " + CultureInfo.CurrentCulture.ToString());
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load("Content/Settings.xml");
                XmlNodeList widthXmlNodeList = xmlDocument.GetElementsByTagName("width");
                XmlNodeList heightXmlNodeList = xmlDocument.GetElementsByTagName("height");
                XmlNodeList fullscreenXmlNodeList = xmlDocument.GetElementsByTagName("fullscreen");
                XmlNodeList musicXmlNodeList = xmlDocument.GetElementsByTagName("music");
                XmlNodeList postFXXmlNodeList = xmlDocument.GetElementsByTagName("postfx");
                XmlNodeList useVSyncXmlNodeList = xmlDocument.GetElementsByTagName("useVSync");
                if (widthXmlNodeList.Count > 0)
                { }
                else
                {
                    throw new Exception("Error in Settings.xml! No <width> tag.");
                }
                if (heightXmlNodeList.Count > 0)
                { }
                else
                {
                    throw new Exception("Error in Settings.xml! No <height> tag.");
                }
                if (fullscreenXmlNodeList.Count > 0)
                { }
                else
                {
                    throw new Exception("Error in Settings.xml! No <fullscreen> tag.");
                }
                if (musicXmlNodeList.Count > 0)
                { }
                else
                {
                    throw new Exception("Error in Settings.xml! No <music> tag.");
                }
                if (postFXXmlNodeList.Count > 0)
                { }
                else
                {
                    throw new Exception("Error in Settings.xml! No <postfx> tag.");
                }
                if (useVSyncXmlNodeList.Count > 0)
                { }
                else
                {
                    throw new Exception("Error in Settings.xml! No <useVSync> tag.");
                }

                int width = Convert.ToInt32(widthXmlNodeList[0].InnerText);
                int height = Convert.ToInt32(heightXmlNodeList[0].InnerText);
                bool fullscreen = Convert.ToBoolean(fullscreenXmlNodeList[0].InnerText);
                World.Instance.MusicIsOn = Convert.ToBoolean(musicXmlNodeList[0].InnerText);
                World.Instance.m_fullGame = true;
                bool postFX = Convert.ToBoolean(postFXXmlNodeList[0].InnerText);
                bool useVSync = Convert.ToBoolean(useVSyncXmlNodeList[0].InnerText);
                //attempt steam init
                bool result = false;
                ManagedSteam steam = new ManagedSteam();
                try
                {
                    result = steam.Init();
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error! Steam connection can't be initialized.");
                    return;
                }
                try
                {
                    result = steam.BIsSubscribedApp(SteamAppId);
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error! Steam client can't be found.");
                    return;
                }
                if (!result)
                {
                    MessageBox.Show("Steam signing process failed.");
                    return;
                }
                try
                {
                    steam.Shutdown();
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error! Closing Steam connection failed.");
                    return;
                }

                manifesto = new ManifestoGame( width, height, fullscreen, postFX, useVSync );
                manifesto.Run();

                XmlTextWriter xmlTextWriter = new XmlTextWriter("Content/Settings.xml", Encoding.Default);
                // start the XML document
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement("Settings");
                // setup information
                XmlHelpWriter.write(xmlTextWriter, "width", View.Instance.Width);
                XmlHelpWriter.write(xmlTextWriter, "height", View.Instance.Height);
                XmlHelpWriter.write(xmlTextWriter, "fullscreen", PerfectGame.TheGraphicsDeviceManager.IsFullScreen);
                XmlHelpWriter.write(xmlTextWriter, "music", World.Instance.MusicIsOn);
                XmlHelpWriter.write(xmlTextWriter, "postfx", postFX);
                XmlHelpWriter.write(xmlTextWriter, "useVSync", PerfectGame.TheGraphicsDeviceManager.SynchronizeWithVerticalRetrace);

                // end the XML document
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
                xmlTextWriter.Close();
                Logger.Instance.log("Game exited.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " Sorry for the inconvenience.", "Error:" + ex.GetType().ToString() + " in " + ex.TargetSite);
                Logger.Instance.log("Error!" + ex.Message + " " + ex.GetType().ToString() + " in " + ex.TargetSite);
            }
            finally
            {
                manifesto = null;
                Logger.Instance.close();
            }
        }
    }

#endif
}
