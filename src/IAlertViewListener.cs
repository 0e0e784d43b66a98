/// <summary>
/// Receives the title of the pressed alert button, with a separate callback for the negative
/// button.
/// </summary>
public interface IAlertViewListener
{
	void onAlertButtonClicked(string buttonTitle);
	void onAlertNegativeButtonClicked(string buttonTitle);
}
