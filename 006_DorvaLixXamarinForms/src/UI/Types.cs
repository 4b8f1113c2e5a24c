namespace DorvaLix.Xamarin.Forms.UI
{
	#region Shapes

	/// <summary>
	/// Direction of a gradient fill; names give start and end edge.
	/// </summary>
	public enum GradientTypes
	{
		/// <summary>
		/// Gradient from Top to Bottom
		/// </summary>
		TopToBottom,
		/// <summary>
		/// Gradient from Bottom to Top
		/// </summary>
		BottomToTop,
		/// <summary>
		/// Gradient from Top Left to Bottom Right
		/// </summary>
		Diagonal,
		/// <summary>
		/// Gradient from Bottom Right to Top Left
		/// </summary>
		DiagonalReverse,
		/// <summary>
		/// Gradient from Left to Right
		/// </summary>
		LeftToRight,
		/// <summary>
		/// Gradient from Right to Left
		/// </summary>
		RightToLeft
	}

	/// <summary>
	/// Shape a view draws; NotSet is the default value 0, meaning no shape chosen.
	/// </summary>
	public enum ShapeViewTypes
    {
		/// <summary>
		/// Not Set
		/// </summary>
		NotSet,
        /// <summary>
        /// Rectangle
        /// </summary>
        Rectangle,
        /// <summary>
        /// Oval
        /// </summary>
        Oval,
        /// <summary>
        /// Circle
        /// </summary>
		Circle,
		/// <summary>
		/// Triangle Up
		/// </summary>
		TrianglePointUp,
		/// <summary>
		/// Triangle Down
		/// </summary>
		TrianglePointDown,
		/// <summary>
		/// Triangle Left
		/// </summary>
		TrianglePointLeft,
		/// <summary>
		/// Triangle Right
		/// </summary>
		TrianglePointRight
	}

	#endregion

	#region Media
	/// <summary>
	/// Playback state of a video; NotReady is the default value 0.
	/// </summary>
	public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }

	#endregion

	#region Gestures

	/// <summary>
	/// Direction of a swipe gesture; NotSet is the default value 0, meaning no swipe recognised.
	/// </summary>
	public enum SwipeDirections
    {
        /// <summary>
        /// Not Set
        /// </summary>
        NotSet,
        /// <summary>
        /// Left
        /// </summary>
        Left,
        /// <summary>
        /// Right
        /// </summary>
        Right,
        /// <summary>
        /// Up
        /// </summary>
        Up,
        /// <summary>
        /// Down
        /// </summary>
        Down
    }

	#endregion
}
