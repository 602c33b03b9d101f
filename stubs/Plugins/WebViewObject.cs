// Stands in for the web view plug-in: keeps and logs the page it loads; nothing is shown.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string Url { get; private set; }

	public void Init()
	{
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void LoadURL(string url)
	{
		Url = url;
		Debug.Log("WebViewObject.LoadURL: " + url);
	}

	// The posted data would only reach the page, which is not shown.
	public void PostURLBase64(string url, string data)
	{
		Url = url;
	}

	public void ClearView()
	{
		Url = null;
	}

	public void SetVisibility(bool visibility)
	{
	}
}
