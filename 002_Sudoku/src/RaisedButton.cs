/*
 * An ImageButton that always draws its 3D border, which also makes its image smaller.
 */
using System.Windows.Forms;


class RaisedButton: ImageButton
{
	public RaisedButton()
	{
		drawBorder = true;
	}
}
