/*
 * Declares two enums: PlayerState for a player's current action, and SmashDirection for a smash
 * direction, which uses None when there is no direction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
//////////////////////////////////////////////////////////////////////////
// Class      : PlayerState.cs
//
// Version    : 6.1
// 
// Date       : 20/11/2017
//
//////////////////////////////////////////////////////////////////////////
// Revision History
//
// v6.1
// Updated header comment
//
// v6.0
// Original Version
//
//////////////////////////////////////////////////////////////////////////
namespace Avatar_SSBM
{
	public enum PlayerState { Ready, Attacking, Hurt, Shield, Flying };
	/// <summary>
	/// Up is the first member, so a default SmashDirection value is Up rather than None.
	/// </summary>
	public enum SmashDirection { Up, Down, Left, Right, None };
}
