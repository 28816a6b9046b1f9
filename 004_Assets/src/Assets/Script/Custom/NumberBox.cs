/*
 * Number box backed by a legacy UI InputField. Start wires the base slider and buttons, listens to
 * the field's edits and end of edit, then calls SetDirty to load the first value. The interactable
 * property reads true when any present control is interactable and sets all present ones at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberBox : IN_NumberBox
{
	[SerializeField]
	private InputField InputField;

	public bool interactable {
		get {
			bool val = false;
			if (InputField) {
				val |= InputField.interactable;
			}
			if (Button_add) {
				val |= Button_add.interactable;
			}
			if (Button_reduce) {
				val |= Button_reduce.interactable;
			}
			return val;
		}
		set {
			if (InputField) {
				InputField.interactable = value;
			}
			if (Button_add) {
				Button_add.interactable = value;
			}
			if (Button_reduce) {
				Button_reduce.interactable = value;
			}
		}
	}

	protected override void Start() {
		base.Start();
		if (!InputField) {
			print(transform.GetFullName() + " has not input field (number box),wich may casuse some problem");
		}
		InputField.onValueChanged.AddListener(InputFieldTextChanged);
		InputField.onEndEdit.AddListener(InputFieldTextSubmit);
		SetDirty();
	}

	protected override string GetInputString() {
		if (!InputField) {
			return string.Empty;
		}
		return InputField.text;
	}

	protected override void SetInputFieldText(string txt) {
		InputField.text = txt;
	}
}
