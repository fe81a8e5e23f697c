/*
 * Builds one or two dialog buttons from a name string, placing them right to left from the form's
 * bottom-right corner and adding up their combined width in TotalWidth.
 */
using System;
using System.Collections;
using System.Windows.Forms;
static class ButtonService
{
public static int TotalWidth;
public static ArrayList AddButtons(string items, Form form)
{
int current;
Button button;
string[] names = new string[2];
int margin=form.Font.Height*3/2;
if(items.Length==2)
names[0]=items;
else
{
// A longer string is split after three characters, so "YesNo" gives "Yes" on the left and "No" on
// the right.
names[1]=items.Substring(3);
names[0]=items.Substring(0,3);
}
ButtonService.TotalWidth=0;
ArrayList buttons=new ArrayList();
int top,left;
string text;
top=form.ClientSize.Height;
left=form.ClientSize.Width;
// Index 1 is placed first, at the right edge, and index 0 goes to its left.
for(current=1;current>=0;current--)
{
text=names[current];
if(text!=null)
{
button=new Button();
button.TabIndex=current;
button.Parent=form;
button.Name=text;
if(current==0)
form.AcceptButton=button;
// The first button created becomes the cancel button, which is the right one when there are two.
if(form.CancelButton==null)
form.CancelButton=button;
try
{
// Names that are not DialogResult members are skipped, and the button keeps its default result.
button.DialogResult=(DialogResult)Enum.Parse(
typeof(DialogResult),text,true);
}
catch{}
button.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
button.Top=top-margin-button.Height;
button.Left=left-margin-button.Width;
TotalWidth+=button.Width+margin;
left=button.Left;
buttons.Add(button);
}
}
return buttons;
}
}
