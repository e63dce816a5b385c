/*
 * Defines a single integer constant, PIECES_ON_TOWER, with the value 10; the file contains no
 * other members or logic.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using BloomPostprocess;
using PerfectGameEngine;
using AdvanceMath;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;

namespace TheGame
{
    /// <summary>
    /// Holds only a constant, so its value is read through the class name and needs no instance.
    /// </summary>
    public class GameCollisionGroups
    {
        // Make sure that they do not overlap/conflict!
        public const int PIECES_ON_TOWER = 10;
    }
}
