/*
 * Shows a modal message dialog built on the Poruka form, through overloads shaped like
 * MessageBox.Show. Each call creates a new Poruka, puts the message into its text box, sizes the
 * form to that text, sets the caption, lays out the buttons, shows the chosen icon and returns
 * what ShowDialog returns. The DisplayLocal overloads first replace the button captions with
 * caller-supplied text. The order matters: the form must be sized before the button layout methods
 * run, because they position buttons from the form width.
 */
using System.Windows.Forms;

namespace CopeControls
{
	///Prilikom normalnog upotrebljavanja, nema bait razlike da li se koristi ova ili klasa MessageBox iz Windows.Forms
	///Locirane varijante imaju posebne nazine
public class Message
{

/// <summary>
/// Holds no state; every overload below is static, so no instance is needed to show a dialog.
/// </summary>
public Message()
{
}

/// <summary>
/// The default button is chosen only through tab order; this overload makes no Focus call.
/// </summary>
public static DialogResult Display(string message, string caption, MessageBoxButtons buttons, 
	MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
{
	Poruka poruka = new Poruka();
	poruka.txtPoruka.Text = message;
	// Sizing measures the text just assigned, so it must come after the Text assignment and before
	// the button layout, which positions buttons from the resulting Width.
	poruka.ResizeForm();
	poruka.Text = caption;
	switch (buttons)
	{
		case MessageBoxButtons.YesNo:
			poruka.YesNo();
			break;
		// OKCancel gets the same two buttons as YesNo, so the call returns Yes or No.
		case MessageBoxButtons.OKCancel:
			poruka.YesNo();
			break;
		case MessageBoxButtons.YesNoCancel:
			poruka.YesNoCancel();
			break;
		// Any other value, such as OK, AbortRetryIgnore or RetryCancel, shows the single centered
		// button.
		default:
			poruka.Yes();
			break;
	}
	// Each handled icon makes one of the stacked pictures visible; any other value, such as None,
	// leaves all of them hidden.
	switch(icon)
	{
		case MessageBoxIcon.Asterisk:
			poruka.SetInfoIcon();
			break;
		case MessageBoxIcon.Question:
			poruka.SetQuestionIcon();
			break;
		case MessageBoxIcon.Exclamation:
			poruka.SetWarningIcon();
			break;
		case MessageBoxIcon.Hand:
			poruka.SetErrorIcon();
			break;
		
	}

	// The button given tab index 0 comes first in tab order: Button1 picks Yes, Button2 picks No
	// and Button3 picks the abort button; any other value keeps the designer order of Yes, No,
	// abort.
	switch (defaultButton)
	{
		case MessageBoxDefaultButton.Button1:
			poruka.btnYes.TabIndex = 0;
			poruka.btnNo.TabIndex = 1;
			poruka.btnAbort.TabIndex = 2;
			break;
		case MessageBoxDefaultButton.Button2:
			poruka.btnYes.TabIndex = 2;
			poruka.btnNo.TabIndex = 0;
			poruka.btnAbort.TabIndex = 1;
			break;
		case MessageBoxDefaultButton.Button3:
			poruka.btnYes.TabIndex = 1;
			poruka.btnNo.TabIndex = 2;
			poruka.btnAbort.TabIndex = 0;
			break;
	}
	// Blocks until the dialog closes, returning the DialogResult set by the clicked button's
	// handler.
	return poruka.ShowDialog();
}

/// <summary>
/// Same flow as the five-argument overload, but it focuses the Yes button instead of changing the
/// tab order.
/// </summary>
public static DialogResult Display(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
{
		Poruka poruka = new Poruka();
		poruka.txtPoruka.Text = message;
	poruka.ResizeForm();
		poruka.Text = caption;
		switch (buttons)
		{
			case MessageBoxButtons.YesNo:
				poruka.YesNo();
				break;
			case MessageBoxButtons.OKCancel:
				poruka.YesNo();
				break;
			case MessageBoxButtons.YesNoCancel:
				poruka.YesNoCancel();
				break;
			default:
				poruka.Yes();
				break;
		}
		switch(icon)
		{
			case MessageBoxIcon.Asterisk:
				poruka.SetInfoIcon();
				break;
			case MessageBoxIcon.Question:
				poruka.SetQuestionIcon();
				break;
			case MessageBoxIcon.Exclamation:
				poruka.SetWarningIcon();
				break;
			case MessageBoxIcon.Hand:
				poruka.SetErrorIcon();
				break;
		
		}
		poruka.btnYes.Focus();
		return poruka.ShowDialog();
}

/// <summary>
/// With no icon argument, no picture is shown.
/// </summary>
public static DialogResult Display(string message, string caption, MessageBoxButtons buttons)
{
			Poruka poruka = new Poruka();
	poruka.txtPoruka.Text = message;
	poruka.ResizeForm();
	poruka.Text = caption;
	switch (buttons)
	{
		case MessageBoxButtons.YesNo:
			poruka.YesNo();
			break;
		case MessageBoxButtons.OKCancel:
			poruka.YesNo();
			break;
		case MessageBoxButtons.YesNoCancel:
			poruka.YesNoCancel();
			break;
		default:
			poruka.Yes();
			break;
	}
	poruka.btnYes.Focus();
	return poruka.ShowDialog();
}

/// <summary>
/// Always shows a single centered Yes button.
/// </summary>
public static DialogResult Display(string message, string caption)
{
	Poruka poruka = new Poruka();
	poruka.txtPoruka.Text = message;
	poruka.ResizeForm();
	poruka.Text = caption;
	poruka.Yes();
	poruka.btnYes.Focus();
	return poruka.ShowDialog();

}

/// <summary>
/// No caption is given, so the form title is left unchanged.
/// </summary>
public static DialogResult Display(string message)
{
		Poruka poruka = new Poruka();
	poruka.txtPoruka.Text = message;
	poruka.ResizeForm();
	poruka.Yes();
	poruka.btnYes.Focus();
	return poruka.ShowDialog();

}

//Korisnik može odabrati tekst tipki

public static DialogResult DisplayLocal(string message, string caption, MessageBoxButtons buttons, 
	MessageBoxIcon icon, MessageBoxDefaultButton defaultButton,
	string yesButtonText, string noButtonText, string abortButtonText)
{
	// Custom captions are written onto all three buttons, even those that stay hidden; the buttons
	// keep their fixed 75-pixel width whatever the caption length.
	Poruka poruka = new Poruka();
	poruka.btnYes.Text = yesButtonText;
	poruka.btnNo.Text = noButtonText;
	poruka.btnAbort.Text = abortButtonText;
	poruka.txtPoruka.Text = message;
	poruka.ResizeForm();
	poruka.Text = caption;
	switch (buttons)
	{
		case MessageBoxButtons.YesNo:
			poruka.YesNo();
			break;
		case MessageBoxButtons.OKCancel:
			poruka.YesNo();
			break;
		case MessageBoxButtons.YesNoCancel:
			poruka.YesNoCancel();
			break;
		default:
			poruka.Yes();
			break;
	}
	switch(icon)
	{
		case MessageBoxIcon.Asterisk:
			poruka.SetInfoIcon();
			break;
		case MessageBoxIcon.Question:
			poruka.SetQuestionIcon();
			break;
		case MessageBoxIcon.Exclamation:
			poruka.SetWarningIcon();
			break;
		case MessageBoxIcon.Hand:
			poruka.SetErrorIcon();
			break;
		
	}

	switch (defaultButton)
	{
		case MessageBoxDefaultButton.Button1:
			poruka.btnYes.TabIndex = 0;
			poruka.btnNo.TabIndex = 1;
			poruka.btnAbort.TabIndex = 2;
			break;
		case MessageBoxDefaultButton.Button2:
			poruka.btnYes.TabIndex = 2;
			poruka.btnNo.TabIndex = 0;
			poruka.btnAbort.TabIndex = 1;
			break;
		case MessageBoxDefaultButton.Button3:
			poruka.btnYes.TabIndex = 1;
			poruka.btnNo.TabIndex = 2;
			poruka.btnAbort.TabIndex = 0;
			break;
	}
	return poruka.ShowDialog();
	
}

public static DialogResult DisplayLocal(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
	string yesButtonText, string noButtonText, string abortButtonText)
{
	// Localized form of the four-argument Display: custom captions are applied first, then Yes
	// gets focus.
	Poruka poruka = new Poruka();
	poruka.btnYes.Text = yesButtonText;
	poruka.btnNo.Text = noButtonText;
	poruka.btnAbort.Text = abortButtonText;
		poruka.txtPoruka.Text = message;
		poruka.ResizeForm();
		poruka.Text = caption;
		switch (buttons)
		{
			case MessageBoxButtons.YesNo:
				poruka.YesNo();
				break;
			case MessageBoxButtons.OKCancel:
				poruka.YesNo();
				break;
			case MessageBoxButtons.YesNoCancel:
				poruka.YesNoCancel();
				break;
			default:
				poruka.Yes();
				break;
		}
		switch(icon)
		{
			case MessageBoxIcon.Asterisk:
				poruka.SetInfoIcon();
				break;
			case MessageBoxIcon.Question:
				poruka.SetQuestionIcon();
				break;
			case MessageBoxIcon.Exclamation:
				poruka.SetWarningIcon();
				break;
			case MessageBoxIcon.Hand:
				poruka.SetErrorIcon();
				break;
		
		}
		poruka.btnYes.Focus();
		return poruka.ShowDialog();
	}

public static DialogResult DisplayLocal(string message, string caption, MessageBoxButtons buttons,
	string yesButtonText, string noButtonText, string abortButtonText)
{
	Poruka poruka = new Poruka();
	poruka.btnYes.Text = yesButtonText;
	poruka.btnNo.Text = noButtonText;
	poruka.btnAbort.Text = abortButtonText;
	poruka.txtPoruka.Text = message;
	poruka.ResizeForm();
	poruka.Text = caption;
	switch (buttons)
	{
		case MessageBoxButtons.YesNo:
			poruka.YesNo();
			break;
		case MessageBoxButtons.OKCancel:
			poruka.YesNo();
			break;
		case MessageBoxButtons.YesNoCancel:
			poruka.YesNoCancel();
			break;
		default:
			poruka.Yes();
			break;
	}
	poruka.btnYes.Focus();
	return poruka.ShowDialog();

}

public static DialogResult DisplayLocal(string message, string caption, string yesButtonText)
{
	// Only the Yes caption is replaced; the hidden No and abort buttons keep their default text.
	Poruka poruka = new Poruka();
	poruka.btnYes.Text = yesButtonText;
	poruka.txtPoruka.Text = message;
	poruka.ResizeForm();
	poruka.Text = caption;
	poruka.Yes();
	poruka.btnYes.Focus();
	return poruka.ShowDialog();

}

public static DialogResult DisplayLocal(string message, string yesButtonText)
{
	// Shortest localized form: a message and a Yes caption, with no title.
	Poruka poruka = new Poruka();
	poruka.btnYes.Text = yesButtonText;
	poruka.txtPoruka.Text = message;
	poruka.ResizeForm();
	poruka.Yes();
	poruka.btnYes.Focus();
	return poruka.ShowDialog();

}

}
}
