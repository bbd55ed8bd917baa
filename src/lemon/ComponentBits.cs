namespace lemon
{
	/// <summary>
	/// Bits of the componentBits mask given to the splitters: which components each piece gets.
	/// </summary>
	public enum ComponentBits
	{
		BIT_BOX_COLLIDER = 1 << 0,
		BIT_RIGIDBODY = 1 << 1
	}
}
