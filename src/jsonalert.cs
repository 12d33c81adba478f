/// <summary>
/// Holds an alert's visibility flag, title, message, button labels and URLs. The three-argument
/// constructor sets only show, title and message, and leaves the other fields null.
/// </summary>
public class JSONAlert {
	public bool show;
	public string title;
	public string message; 
	public string confirmButton; 
	public string cancelButton;
	public string confirmURL;
	public string cancelURL;
	
	
	public JSONAlert()
	{
	}
	
	public JSONAlert(bool show, string title, string message)
	{
		this.show = show;
		this.title = title;
		this.message = message;
	}
	
	
	public override string ToString ()
	{
		return string.Format ( "[JSONAlert {0} {1}]", title, message );
	}
}
