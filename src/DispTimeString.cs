/*
 * Static helpers that turn seconds or dates into localized display strings through
 * StringMasterManager keys. The remaining-time and plain-time helpers show only the largest whole
 * unit, the full form chains days, hours and minutes, and the date helpers build a month/day range
 * placed in the current year. None of them uses the MonoBehaviour base.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DispTimeString : MonoBehaviour {
    
    //----------------------------------------.
    // 残り時間.
    //----------------------------------------.
    public static string GetRemainTimeDispStringFromLimitDate( DateTime limitDate )
    {
        // Uses local time; a limit already past gives negative seconds, which fall into the
        // one-minute branch.
        var dt = (limitDate - DateTime.Now);
        var remainSec = dt.TotalSeconds;
        return GetRemainTimeDispStringFromRemainSec( remainSec );
    }

    public static string GetRemainTimeDispStringFromRemainSec( double remainSec )
    {
        // Each branch truncates to its largest unit: 90000 s (25 hours) shows 1 day and 7199 s
        // shows 1 hour.
        if( remainSec >= 24 * 60 * 60 )
        {
            var remainDay = (int)(remainSec / (24 * 60 * 60));
            return StringMasterManager.Instance.Get( "UI_REMAIN_TIME_DAY", remainDay.ToString() );
        }
        else if( remainSec >= 60 * 60 )
        {
            var remainHour = (int)(remainSec / (60 * 60));
            return StringMasterManager.Instance.Get( "UI_REMAIN_TIME_HOUR", remainHour.ToString() );
        }
        else if( remainSec >= 60 )
        {
            var remainMinutes = (int)(remainSec / (60));
            return StringMasterManager.Instance.Get( "UI_REMAIN_TIME_MINUTES", remainMinutes.ToString() );
        }
        else
        {
            // Anything under a minute, including zero and negative values, shows 1 minute.
            return StringMasterManager.Instance.Get( "UI_REMAIN_TIME_MINUTES", "1" );
        }
    }

    //----------------------------------------.
    // 時間.
    //----------------------------------------.
    public static string GetTimeDispStringFromSec( float sec )
    {
        // Widens to double and uses the same rules.
        return GetTimeDispStringFromSec( (double)sec );
    }

    public static string GetTimeDispStringFromSec( double sec )
    {
        if( sec >= (24 * 60 * 60) )
        {
            var days = (int)(sec / (24 * 60 * 60));
            return StringMasterManager.Instance.Get( "UI_TIME_DAY", days.ToString() );
        }
        else if( sec >= (60 * 60) )
        {
            var hours = (int)(sec / (60 * 60));
            return StringMasterManager.Instance.Get( "UI_TIME_HOUR", hours.ToString() );
        }
        else if( sec >= 60 )
        {
            var minutes = (int)(sec / 60);
            return StringMasterManager.Instance.Get( "UI_TIME_MINUTES", minutes.ToString() );
        }
        else
        {
            // Seconds are truncated, so 59.9 shows 59; unlike the remaining-time form, values
            // under a minute are shown as seconds.
            return StringMasterManager.Instance.Get( "UI_TIME_SECONDS", ((int)sec).ToString() );
        }
    }

    public static string GetFullTimeDispStringFromSec( double sec )
    {
        var str = string.Empty;

        // Each unit is subtracted before the next is checked, so 90061 s gives 1 day, then 3661 s
        // gives 1 hour, then 61 s gives 1 minute; the last second is dropped.
        if( sec >= (24 * 60 * 60) )
        {
            var day = (int)(sec / (24 * 60 * 60));
            str += StringMasterManager.Instance.Get( "UI_TIME_DAY", day.ToString() );
            sec -= (day * 24 * 60 * 60);
        }

        if( sec >= (60 * 60) )
        {
            var hour = (int)(sec / (60 * 60));
            str += StringMasterManager.Instance.Get( "UI_TIME_HOUR", hour.ToString() );
            sec -= (hour * 60 * 60);
        }

        if( sec >= 60 )
        {
            var minutes = (int)(sec / 60);
            str += StringMasterManager.Instance.Get( "UI_TIME_MINUTES", minutes.ToString() );
        }
        else if( str == string.Empty )
        {
			//何も表示しないのはさすがにまずいので1分だけ書いておく.
            var minutes = 1;
            str += StringMasterManager.Instance.Get( "UI_TIME_MINUTES", minutes.ToString() );
        }
        return str;
    }

    //----------------------------------------.
    // 期間.
    //----------------------------------------.
    public static string GetDateStringFromTo( DateTime fromDate, DateTime toDate )
    {
        // m/d を m/d~ms/ds の形式に.
        string fromDateString = fromDate.Month + "/" + fromDate.Day;
        string toDateString = toDate.Month + "/" + toDate.Day;

        // toDate は 0:00 ならその前日の日付になるように補正.
        if( toDate.Hour == 0 && toDate.Minute == 0 )
        {
            // Only hour and minute are checked, so an end date of 8/1 00:00 shows as 7/31 and 1/1
            // 00:00 shows as 12/31.
            toDate = toDate.AddDays( -1 );
            toDateString = toDate.Month + "/" + toDate.Day;
        }

        return StringMasterManager.Instance.Get( "UI_DATE_FROM_TO", fromDateString, toDateString );
    }

    // m/d の形式などを m/d~ms/ds の今年形式の文字列に変えて戻す.
    public static string GetDateStringFromToString( string fromDateString, string toDateString )
    {
        // An empty end date means always on: there is no period to show.
        if( toDateString == string.Empty ) return string.Empty;
        return GetDateStringFromTo( GetCurrentYearDateTime( fromDateString ), GetCurrentYearDateTime( toDateString ) );
    }

    // m/d の形式から、今年の日付を作って払い出し.
    private static DateTime GetCurrentYearDateTime( string dateText )
    {
        // The year is prefixed before parsing and Convert.ToDateTime follows the current culture;
        // both ends of a range get this year, even across New Year.
        dateText = DateTime.Now.Year + "/" + dateText;
        return Convert.ToDateTime( dateText );
    }
}
