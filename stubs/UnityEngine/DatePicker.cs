// Stand-in for the calendar widget of the real scenes' result panels: a field that takes a date typed
// as yyyy-MM-dd (console: type PATH 2026-12-14) and hands the picked date on through onDatePicked.
using System;
using System.Globalization;
using TMPro;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class DatePicker : TMP_InputField
    {
        [Serializable] public class DateEvent : UnityEvent<DateTime> { }
        public DateEvent onDatePicked = new DateEvent();

        void Awake()
        {
            onEndEdit.AddListener(text =>
            {
                if (DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    onDatePicked.Invoke(date);
                else
                    Debug.LogWarning("DatePicker: not a date (yyyy-MM-dd): " + text);
            });
        }
    }
}
