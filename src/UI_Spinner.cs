/*
 * Integer stepper: the up and down buttons change Value by one, and Value wraps or clamps into
 * Min..Max, updates the label and fires OnChanged.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_Spinner : MonoBehaviour {

	[Tooltip ("以上")]
	public int Min;
	[Tooltip ("以下")]
	public int Max;
	[Tooltip ("ループするかどうか")]
	public bool IsLoop = true;
	[Tooltip ("値が変更された時")]
	public UnityEvent OnChanged;

	[Header ("Private Reference")]
	[SerializeField]
	private Text text;
    private int _value;

    public int Value
    {
        get
        {
            return _value;
        }
        set
        {
            // Looping example with Min 1 and Max 12: 12 + 1 becomes 1 and 1 - 1 becomes 12.
            // Without looping they stay at 12 and 1.
            _value = value;
            if (IsLoop)
            {
                if (_value > Max)
                {
                    _value = Min;
                }
                if(_value < Min)
                {
                    _value = Max;
                }
            }
            else
            {
                _value = Mathf.Max(Min, _value);
                _value = Mathf.Min(Max, _value);
            }
            // The label update and OnChanged happen on every assignment, even when the value ends
            // up unchanged.
            SetText(string.Empty+this._value);

            OnChanged.Invoke();
        }
    }
    
    void Awake () {
        // Starts at Min without touching the label or raising OnChanged.
        _value = Min;
    }

    void Start () {
		
	}
	
	void Update()
    {

	}
    
    public void SetText(string str)
    {
        text.text = str;
    }
    
    public void OnButtonDownClick()
    {
        Value = Value - 1;
    }

    public void OnButtonUpClick()
    {
        Value = Value + 1;
    }
}
