/*
 * Number box backed by a TextMeshPro input field. Start limits typing to decimal numbers, commits
 * text on the field's submit event rather than on end of edit, and calls SetDirty to load the
 * first value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NumberBoxTMP : IN_NumberBox
{
	[SerializeField]
	private TMPro.TMP_InputField InputField;

	protected override void Start() {
		base.Start();
		InputField.contentType = TMPro.TMP_InputField.ContentType.DecimalNumber;
		InputField.onValueChanged.AddListener(InputFieldTextChanged);
		InputField.onSubmit.AddListener(InputFieldTextSubmit);
		SetDirty();
	}

	protected override void SetInputFieldText(string txt) {
		InputField.text = txt;
	}

	protected override string GetInputString() {
		if (!InputField) {
			return string.Empty;
		}
		return InputField.text;
	}
}
