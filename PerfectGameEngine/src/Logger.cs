/*
 * Appends timestamped lines to a single text file through a shared instance. setup must be called
 * before log or close.
 */
using System;
using System.IO;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PerfectGameEngine
{
    public class Logger
    {
        private TextWriter m_textWriter;

        private static Logger m_instance;

        private Logger()
        {}

        public static Logger Instance
        {
            // singleton accessor
            get
            {
                if (m_instance == null)
                {
                    m_instance = new Logger();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// Opens the file with StreamWriter, replacing any existing contents.
        /// </summary>
        public void setup(string filename)
        {
            m_textWriter = new StreamWriter(filename);
        }

        public void close()
        {
            m_textWriter.Close();
        }

        /// <summary>
        /// Each line starts with DateTime.Now in the current culture's format, followed by a space
        /// and the text.
        /// </summary>
        public void log(string text)
        {
            m_textWriter.WriteLine(DateTime.Now.ToString() + " " + text);
        }
    }
}
