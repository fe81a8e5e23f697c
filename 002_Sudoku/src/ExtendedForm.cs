/// <summary>
/// A modal dialog of the game, shown in the middle of its owner.
/// </summary>
class ExtendedForm : BrushedForm
{
	public ExtendedForm()
	{
		ShowInTaskbar = false;
	}

	/// <summary>
	/// Centred here because Owner is only set once the form is shown.
	/// </summary>
	protected override void OnLoad(System.EventArgs ea)
	{
		base.OnLoad(ea);
		if (Owner != null)
			Common.CenterForm(this, Owner);
	}
}
