/*
 * Base for numeric entry widgets that keep one float Value in step with an optional slider,
 * plus/minus buttons and a text field supplied by a subclass. Slider moves, button clicks,
 * submitted text and SetValue all go through ChangeKernelValue. It clamps to Range, raises
 * OnValueChanged on a change, then writes back to the slider and the formatted text. Subclasses
 * call SetDirty after wiring their field to load the starting value.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class IN_NumberBox : UIBehaviour
{
	[SerializeField]
	protected Slider Slider;
	[SerializeField]
	protected Button Button_add;
	[SerializeField]
	protected Button Button_reduce;
	/// <summary>
	/// When Min equals Max the range counts as unset: Start leaves the slider limits alone and
	/// Clamp passes values through.
	/// </summary>
	[SerializeField]
	protected RangeF Range;
	[SerializeField, Tooltip("单击±的步程")]
	protected float step;
	[SerializeField]
	protected NumberBoxType Type;
	[SerializeField]
	protected bool CustomUnitString;
	[SerializeField]
	protected string UnitString;
	public UnityFloatEvent OnValueChanged = new UnityFloatEvent();
	/// <summary>
	/// Matches any character other than a digit, minus or dot, so removing matches turns "45.5 pix"
	/// into "45.5".
	/// </summary>
	protected string numberPattern = "[^-0123456789.]";
	protected bool SettingSliderValue = false;
	/// <summary>
	/// True while ChangeKernelValue writes to the slider and text, so the events those writes raise
	/// are ignored instead of re-entering.
	/// </summary>
	protected bool isValueDirty;

	protected abstract string GetInputString();

	protected abstract void SetInputFieldText(string txt);

	public float Value { get; protected set; }

	protected override void Start() {
		SettingSliderValue = false;
		if (Slider) {
			Slider.onValueChanged.AddListener(SliderValueChanged);
			if (Range.Min != Range.Max) {
				Slider.minValue = Range.Min;
				Slider.maxValue = Range.Max;
			}
		}
		if (Button_add) {
			Button_add.onClick.AddListener(() =>
			{
				ChangeKernelValue(Value + step);
			});
		}
		if (Button_reduce) {
			Button_reduce.onClick.AddListener(() =>
			{
				ChangeKernelValue(Value - step);
			});
		}
	}

	/// <summary>
	/// Accepts bounds in either order, swapping by addition and subtraction: min 5, max 2 becomes
	/// min 7, then max 5, then min 2.
	/// </summary>
	internal void SetRange(float min, float max) {
		if (min > max) {
			min += max;
			max = min - max;
			min -= max;
		}
		Range = new RangeF { Min = min, Max = max };
		Slider.minValue = Range.Min;
		Slider.maxValue = Range.Max;
	}

	/// <summary>
	/// A slider's current value wins. Otherwise the text is stripped and parsed, divided by 100 for
	/// Percentage, and empty or unparsable text sets 0 and returns false.
	/// </summary>
	protected virtual bool SetDirty() {
		if (Slider) {
			ChangeKernelValue(Slider.value, true);
			return true;
		}
		string str = GetInputString();
		if (!string.IsNullOrEmpty(str)) {
			str = Regex.Replace(str, numberPattern, string.Empty);
			if (float.TryParse(str, out float fl)) {
				if (Type == NumberBoxType.Percentage) {
					fl /= 100f;
				}
				ChangeKernelValue(fl, true);
				return true;
			}
		}
		ChangeKernelValue(0, true);
		return false;
	}

	/// <summary>
	/// With CustomUnitString, UnitString replaces the built-in suffixes, and Degree, Radian and the
	/// currency types fall to the default "F" form. Integer kinds truncate, so 3.9 shows as 3.
	/// </summary>
	public string GetValueString() {
		float currentValue = Value;
		string resultString = string.Empty;
		if (CustomUnitString) {
			switch (Type) {
			case NumberBoxType.Integer:
				resultString = string.Format("{0}{1}", (int)currentValue, UnitString);
				break;
			case NumberBoxType.Decimal:
				resultString = string.Format("{0}{1}", currentValue, UnitString);
				break;
			case NumberBoxType.Decimal_F:
				resultString = string.Format("{0}{1}", currentValue.ToString("F1"), UnitString);
				break;
			case NumberBoxType.Decimal_F2:
				resultString = string.Format("{0}{1}", currentValue.ToString("F"), UnitString);
				break;
			case NumberBoxType.Percentage:
				// Value is stored as a fraction: 0.125 shows as 12% because 12.5 is truncated.
				resultString = string.Format("{0}%{1}", (int)(currentValue * 100), UnitString);
				break;
			case NumberBoxType.Pixel:
				resultString = string.Format("{0}{1}", currentValue.ToString("F"), UnitString);
				break;
			case NumberBoxType.Pixel_Int:
				resultString = string.Format("{0}{1}", (int)currentValue, UnitString);
				break;
			case NumberBoxType.Pixel_F:
				resultString = string.Format("{0}{1}", currentValue.ToString("F1"), UnitString);
				break;
			case NumberBoxType.Pixel_F2:
				resultString = string.Format("{0}{1}", currentValue.ToString("F"), UnitString);
				break;
			default:
				resultString = string.Format("{0}{1}", currentValue.ToString("F"), UnitString);
				break;
			}
			return resultString;
		}
		switch (Type) {
		case NumberBoxType.Integer:
			resultString = ((int)currentValue).ToString();
			break;
		case NumberBoxType.Decimal:
			resultString = currentValue.ToString();
			break;
		case NumberBoxType.Decimal_F:
			resultString = currentValue.ToString("F1");
			break;
		case NumberBoxType.Decimal_F2:
			resultString = currentValue.ToString("F");
			break;
		case NumberBoxType.Degree:
			resultString = string.Format("{0}°", currentValue.ToString("F"));
			break;
		case NumberBoxType.Percentage:
			resultString = string.Format("{0}%", (int)(currentValue * 100));
			break;
		case NumberBoxType.Radian:
			resultString = string.Format("{0}'", currentValue.ToString("F"));
			break;
		case NumberBoxType.Pixel:
			resultString = string.Format("{0} pix", currentValue.ToString());
			break;
		case NumberBoxType.Pixel_Int:
			resultString = string.Format("{0} pix", (int)currentValue);
			break;
		case NumberBoxType.Pixel_F:
			resultString = string.Format("{0} pix", currentValue.ToString("F1"));
			break;
		case NumberBoxType.Pixel_F2:
			resultString = string.Format("{0} pix", currentValue.ToString("F"));
			break;
		case NumberBoxType.CHY_:
			resultString = string.Format("{0} ￥", currentValue.ToString("F"));
			break;
		case NumberBoxType.USD_:
			resultString = string.Format("{0} $", currentValue.ToString("F"));
			break;
		default:
			resultString = currentValue.ToString();
			break;
		}
		return resultString;
	}

	protected virtual void InputFieldTextChanged(string stringValue) {

	}

	/// <summary>
	/// Unparsable text becomes 0, and Percentage divides by 100, so "50%" stores 0.5.
	/// </summary>
	protected virtual void InputFieldTextSubmit(string stringValue) {
		if (isValueDirty) {
			return;
		}
		string valueString = Regex.Replace(stringValue, numberPattern, string.Empty);
		if (!float.TryParse(valueString, out float result)) {
			result = 0;
		}
		if (Type == NumberBoxType.Percentage) {
			result /= 100f;
		}
		ChangeKernelValue(result);
	}

	private void SliderValueChanged(float sliderValue) {
		if (isValueDirty) {
			return;
		}
		ChangeKernelValue(sliderValue);
	}

	public void SetValue(float value, bool pullevent = true) {
		ChangeKernelValue(value,pullevent);
	}

	/// <summary>
	/// Raises OnValueChanged only when pullevent is set and the clamped value differs. It fires
	/// before Value is assigned, so listeners reading Value still see the previous number.
	/// </summary>
	protected virtual void ChangeKernelValue(float value, bool pullevent = true) {
		if (isValueDirty) {
			return;
		}
		value = Clamp(value);
		isValueDirty = true;
		if ((Value != value) & pullevent) {
			OnValueChanged.Invoke(value);
		}
		Value = value;
		if (Slider) {
			Slider.value = value;
		}
		SetInputFieldText(GetValueString());
		isValueDirty = false;
	}

	/// <summary>
	/// Puts reversed bounds back in order before clamping; with Range 0..10, 12 becomes 10 and -3
	/// becomes 0.
	/// </summary>
	private float Clamp(float value) {
		if (Range.Min == Range.Max) {
			return value;
		}
		FixRangeDatas();
		value = Mathf.Clamp(value, Range.Min, Range.Max);
		return value;
	}

	private void FixRangeDatas() {
		if (Range.Min > Range.Max) {
			Range.Min += Range.Max;
			Range.Max = Range.Min - Range.Max;
			Range.Min = Range.Min - Range.Max;
		}
	}
}
