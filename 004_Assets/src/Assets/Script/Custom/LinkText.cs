/*
 * On a pointer click, reads the sibling Text component's string, turns it into a link according to
 * linkType, and hands it to the browser-opening helper.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LinkText : MonoBehaviour, IPointerClickHandler
{
	public enum LinkType
	{
		URL,
		Email
	}

	private const string webUrlExpression = "(https?://(www.)?[-a-zA-Z0-9@:%._+~#=]{1,256}.[a-zA-Z0-9()]{1,6}\b([-a-zA-Z0-9()@:%_+.~#?&//=]*))";
	[SerializeField]
	private LinkType linkType;

	public void OnPointerClick(PointerEventData eventData) {
		string text = GetComponent<Text>().text;
		text = GetRightString(text);
		CalraRio.Windows.OpenInBrowser(text);
	}

	private string GetRightString(string url) {
		switch (linkType) {
		case LinkType.URL:
			if (url.StartsWith("http")) {
				return url;
			}
			else {
				return ("http://" + url);
			}
		case LinkType.Email:
			return ("mailto:" + url);
		default:
			return string.Empty;
		}
	}
}
