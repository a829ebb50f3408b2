using System;

namespace Jalsavex.Manager.UI.BalloonWindow
{
	/// <summary>
	/// Enumerates the possible options for a MessageBalloon's
	/// behavior.
	/// </summary>
	[Flags]
	public enum MessageBalloonOptions 
	{
		/// <summary>
		/// Automatically resize the balloon to fit horizontally
		/// if the contents don't fit in the desired width.
		/// </summary>
		HorizontalAutoScale = 0x1,
		
		/// <summary>
		/// Automatically resize the balloon to fit vertically
		/// if the contents don't fit in the desired height.
		/// </summary>
		VerticalAutoScale = 0x2,

		/// <summary>
		/// Show a shadow behind the message balloon window.
		/// </summary>
		ShowShadow = 0x4,
		
		/// <summary>
		/// All options combined.
		/// </summary>
		All = HorizontalAutoScale | VerticalAutoScale | ShowShadow | AllowObscure | Timeout,
		
		/// <summary>
		/// Allow the balloon to position itself so that
		/// other balloons stay visible.
		/// </summary>
		AllowObscure = 0x8,
		/// <summary>
		/// Hide the balloon after a timeout.
		/// </summary>
		Timeout = 0x10,
		/// <summary>
		/// Has no special, renderable options.
		/// </summary>
		None = 0x0,
		
		/// <summary>
		/// Is the default MessageBalloon
		/// </summary>
		Default = HorizontalAutoScale | VerticalAutoScale | ShowShadow | AllowObscure
	}

	/// <summary>
	/// The AnchorQuadrant is used by the MessageBalloon to specify the quadrant
	/// from which the tooltip should fall. 
	/// </summary>
	public enum AnchorQuadrant 
	{
		/// <summary>
		/// Top of hook
		/// </summary>
		Top, 
		/// <summary>
		/// Bottom of hook
		/// </summary>
		Bottom, 
		/// <summary>
		/// Left of hook
		/// </summary>
		Left, 
		/// <summary>
		/// Right of hook
		/// </summary>
		Right,
		/// <summary>
		/// Automatically position.
		/// </summary>
		Auto
	}
}
