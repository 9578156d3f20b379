/*
 * Keeps one instance that survives scene loads and stores several date pairs plus a single date.
 * The pairs are history, report and menu info. Each value is a plain setter/getter pair, and both
 * directions log the date. Any caller that reads a date before it is set receives the default
 * DateTime, not an error.
 */
using UnityEngine;
using System;

public class DateSelected : MonoBehaviour
{
    /// <summary>
    /// Each pair is stored apart, so setting the history range never touches the report or menu
    /// info range.
    /// </summary>
    private DateTime _historyfromDate;
    private DateTime _historytoDate;

    private DateTime _reportfromDate;
    private DateTime _reporttoDate;

    private DateTime _menuInfoFromDate;
    private DateTime _menuInfoToDate;
    /// <summary>
    /// The static accessor is only assigned in Awake, so it is null for code that runs before the
    /// first instance wakes.
    /// </summary>
    public static DateSelected Instance { get; private set; }
    private DateTime _singleDate;
    private void Awake()
    {
        // A second copy, for example one placed in a scene that is loaded again, destroys its
        // whole GameObject and keeps the first instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // Without this, the stored dates would be lost on every scene change, since the component
        // would be destroyed with its scene.
        DontDestroyOnLoad(gameObject);
        
    }

    public void SetHistoryFromDate(DateTime date)
    {
        _historyfromDate = date;
        // Logging uses only the calendar part, so any time of day stored in the value does not
        // show in the log.
        Debug.Log($"[DateSelected History] FROM date set to: {_historyfromDate.ToString("yyyy-MM-dd")}");
    }

    public void SetHistoryToDate(DateTime date)
    {
        _historytoDate = date;
        Debug.Log($"[DateSelected History] TO date set to: {_historytoDate.ToString("yyyy-MM-dd")}");
    }

    public void SetReportFromDate(DateTime date)
    {
        _reportfromDate = date;
        Debug.Log($"[DateSelected Report] FROM date set to current date: {_reportfromDate.ToString("yyyy-MM-dd")}");
    }

    public void SetMenuInfoFromDate(DateTime date)
    {
        _menuInfoFromDate = date;
        Debug.Log($"[DateSelected MenuInfo] FROM date set to: {_menuInfoFromDate.ToString("yyyy-MM-dd")}");
    }

    public void SetMenuInfoToDate(DateTime date)
    {
        _menuInfoToDate = date;
        Debug.Log($"[DateSelected MenuInfo] TO date set to: {_menuInfoToDate.ToString("yyyy-MM-dd")}");
    }

    public void SetReportToDate(DateTime date)
    {
        _reporttoDate = date;
        Debug.Log($"[DateSelected Report] TO date set to current date: {_reporttoDate.ToString("yyyy-MM-dd")}");
    }

    public void SetSingleDate(DateTime date)
    {
        _singleDate = date;
        Debug.Log($"[DateSelected] SINGLE date set to: {_singleDate.ToString("yyyy-MM-dd")}");
    }

    /// <summary>
    /// An unset field returns DateTime's default value, year 1 January 1, so callers must set a
    /// date first or check for that value.
    /// </summary>
    public DateTime GetHistoryFromDate()
    {
        Debug.Log($"[DateSelected] Returning FROM date: {_historyfromDate.ToString("yyyy-MM-dd")}");
        return _historyfromDate;
    }

    public DateTime GetHistoryToDate()
    {
        Debug.Log($"[DateSelected] Returning TO date: {_historytoDate.ToString("yyyy-MM-dd")}");
        return _historytoDate;
    }

    public DateTime GetReportFromDate()
    {
        Debug.Log($"[DateSelected] Returning REPORT FROM date: {_reportfromDate.ToString("yyyy-MM-dd")}");
        return _reportfromDate;
    }

    public DateTime GetReportToDate()
    {
        Debug.Log($"[DateSelected] Returning REPORT TO date: {_reporttoDate.ToString("yyyy-MM-dd")}");
        return _reporttoDate;
    }

    public DateTime GetMenuInfoFromDate()
    {
        Debug.Log($"[DateSelected] Returning MENU INFO FROM date: {_menuInfoFromDate.ToString("yyyy-MM-dd")}");
        return _menuInfoFromDate;
    }

    public DateTime GetMenuInfoToDate()
    {
        Debug.Log($"[DateSelected] Returning MENU INFO TO date: {_menuInfoToDate.ToString("yyyy-MM-dd")}");
        return _menuInfoToDate;
    }

    public DateTime GetSingleDate()
    {
        Debug.Log($"[DateSelected] Returning SINGLE date: {_singleDate.ToString("yyyy-MM-dd")}");
        return _singleDate;
    }
}
