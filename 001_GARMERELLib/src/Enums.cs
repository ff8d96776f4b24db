/*
 * Defines the shared enumerations used by the library's contracts and builders: key and hash
 * choices, data-set property keys, detail and control modes, export targets and assembly
 * generation states. Two internal operator tables also live here, and each of their members
 * carries a TypeInfo attribute with a description text and a call signature. Members without
 * explicit values are numbered from zero in declaration order. Inserting one in the middle
 * therefore shifts every later value, and any stored or transmitted number depends on the current
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Values are pinned to 0, 1 and 2, so an uninitialized CryptType field reads as KeyCodeFixed.
    /// </summary>
    public enum CryptType
    {
        KeyCodeFixed = 0,
        KeyCertificate = 1,
        KeyLicenseServer = 2,
    }

    /// <summary>
    /// Keys passed to IDataSetProp.AddProps; by declaration order DataServerName is 0, SaveMessage
    /// is 1 and DateTimeMode is 2.
    /// </summary>
    public enum DsProps
    {
        DataServerName,
        /// <summary>
        /// Qunado criado dataserver, pode passar como parametro a mensagem que desejam exibir
        /// </summary>
        SaveMessage,

        DateTimeMode,
    }

    /// <summary>
    /// View is 0 and is therefore the value of any DetailMode that was never set.
    /// </summary>
    public enum DetailMode
    {
        View,
        UserFields,
        Hidden,
        Edit,
    }

    /// <summary>
    /// None is -1 rather than 0, so default(HashTypeSHA) is SHA256, not None; a field has to be set
    /// to None explicitly to mean no hash.
    /// </summary>
    public enum HashTypeSHA
    {
        None = -1,
        SHA256 = 0,
        SHA384 = 1,
        SHA512 = 2,
    }

    /// <summary>
    /// Selected through IDataColProp.ControlType; Default is 0, so a column with no choice made
    /// reads as Default, and the other members count up in order to Switch at 18.
    /// </summary>
    public enum ControlType
    {
        Default,
        List,
        Lookup,
        Check,
        Image,
        Code,
        Time,
        Chriptography,
        Text,
        ComboBox,
        Date,
        RadioGroup,
        GroupBox,
        TabPage,
        MaskedText,
        Memo,
        File,
        Select,
        Switch,
    }

    /// <summary>
    /// Each member's TypeInfo holds the help text and signature of a date function, but the
    /// function name in that text does not always match the member name: AddDays is written ADDDAY
    /// and AddMilliseconds is written ADDMILLISECOND. Text built from the attribute and text built
    /// from the member name therefore differ.
    /// </summary>
    internal enum DateOperator
    {
        [TypeInfo(Description = "TODAY( ) - Returns the current date (without time).", Signature = "TODAY()")]
        Today,

        [TypeInfo(Description = "NOW( ) - Returns the current date and time.", Signature = "NOW()")]
        Now,

        [TypeInfo(Description = "DAY(value:DATE) - Returns the day of the given date.", Signature = "DAY(value:DATE)")]
        Day,

        [TypeInfo(Description = "MONTH(value:DATE) - Returns the month of the given date.", Signature = "MONTH(value:DATE)")]
        Month,

        [TypeInfo(Description = "YEAR(value:DATE) - Returns the year of the given date.", Signature = "YEAR(value:DATE)")]
        Year,

        [TypeInfo(Description = "HOUR(value:DATE) - Returns the hour of the given date.", Signature = "HOUR(value:DATE)")]
        Hour,

        [TypeInfo(Description = "MINUTE(value:DATE) - Returns the minutes of the given date.", Signature = "MINUTE(value:DATE)")]
        Minute,

        [TypeInfo(Description = "SECOND(value:DATE) - Returns the seconds of the given date.", Signature = "SECOND(value:DATE)")]
        Second,

        [TypeInfo(Description = "MILLISECOND(value:DATE) - Returns the milliseconds of the given date.", Signature = "MILLISECOND(value:DATE)")]
        Millisecond,

        [TypeInfo(Description = "ADDDAY(value:DATE, count:INT) - Returns the date plus/minus the given number of days.", Signature = "ADDDAY(value:DATE, count:INT)")]
        AddDays,

        [TypeInfo(Description = "ADDMONTH(value:DATE, count:INT) - Returns the date plus/minus the given number of months.", Signature = "ADDMONTH(value:DATE, count:INT)")]
        AddMonths,

        [TypeInfo(Description = "ADDYEAR(value:DATE, count:INT) - Returns the date plus/minus the given number of years.", Signature = "ADDYEAR(value:DATE, count:INT)")]
        AddYears,

        [TypeInfo(Description = "ADDHOUR(value:DATE, count:INT) - Returns the date plus/minus the given number of hours.", Signature = "ADDHOUR(value:DATE, count:INT)")]
        AddHours,

        [TypeInfo(Description = "ADDMINUTE(value:DATE, count:INT) - Returns the date plus/minus the given number of minutes.", Signature = "ADDMINUTE(value:DATE, count:INT)")]
        AddMinutes,

        [TypeInfo(Description = "ADDSECOND(value:DATE, count:INT) - Returns the date plus/minus the given number of seconds.", Signature = "ADDSECOND(value:DATE, count:INT)")]
        AddSeconds,

        [TypeInfo(Description = "ADDMILLISECOND(value:DATE, count:INT) - Returns the date plus/minus the given number of milliseconds.", Signature = "ADDMILLISECOND(value:DATE, count:INT)")]
        AddMilliseconds,

        [TypeInfo(Description = "DAYOFWEEK(value:DATE) - Returns the day of the week of the given date, starting at 1 = Sunday.", Signature = "DAYOFWEEK(value:DATE)")]
        DayOfWeek,

        [TypeInfo(Description = "DAYOFYEAR(value:DATE) - Returns the day of the year of the given date, starting at 1.", Signature = "DAYOFYEAR(value:DATE)")]
        DayOfYear,

        [TypeInfo(Description = "DAYSBETWEEN(startDate:DATE, endDate:DATE) - Returns the number of days between the two dates.", Signature = "DAYSBETWEEN(startDate:DATE, endDate:DATE)")]
        DaysBetween,

        [TypeInfo(Description = "MONTHSBETWEEN(startDate:DATE, endDate:DATE) - Returns the number of months between the two dates.", Signature = "MONTHSBETWEEN(startDate:DATE, endDate:DATE)")]
        MonthsBetween,
    }

    /// <summary>
    /// Financial functions described through TypeInfo; the signatures wrap trailing arguments such
    /// as [type:DBL] in square brackets. Their casing (IPmt, NPer) also differs from the upper-case
    /// form in the description (IPMT, NPER).
    /// </summary>
    internal enum FinancialOperator
    {
        [TypeInfo(Description = "FV( rate:DBL, nper:INT, pmt:DBL, pv:DBL, [type:DBL] ) - Future Value: Calculates the future value of an investment.", Signature = "FV(rate:DBL, nper:INT, pmt:DBL, pv:DBL, [type:DBL])")]
        FV,

        [TypeInfo(Description = "IPMT( rate:DBL, per:INT, nper:INT, pv:DBL, [fv:DBL], [type:DBL] ) - Interest Payment: Calculates the interest part of a payment.", Signature = "IPmt(rate:DBL, per:INT, nper:INT, pv:DBL, [fv:DBL], [type:DBL])")]
        IPmt,

        [TypeInfo(Description = "NPER( rate:DBL, pmt:DBL, pv:DBL, [fv:DBL], [type:DBL] ) - Number of Periods: Calculates the number of periods required to pay off a loan.", Signature = "NPer(rate:DBL, pmt:DBL, pv:DBL, [fv:DBL], [type:DBL])")]
        NPer,

        [TypeInfo(Description = "PMT( rate:DBL, nper:INT, pv:DBL, [fv:DBL], [type:DBL] ) - Payment: Calculates the payment for a loan.", Signature = "Pmt(rate:DBL, nper:INT, pv:DBL, [fv:DBL], [type:DBL])")]
        Pmt,

        [TypeInfo(Description = "PPMT( rate:DBL, per:INT, nper:INT, pv:DBL, [fv:DBL], [type:DBL] ) - Principal Payment: Calculates the principal part of a payment.", Signature = "PPmt(rate:DBL, per:INT, nper:INT, pv:DBL, [fv:DBL], [type:DBL])")]
        PPmt,

        [TypeInfo(Description = "PV( rate:DBL, nper:INT, pmt:DBL, [fv:DBL], [type:DBL] ) - Present Value: Calculates the present value of an investment.", Signature = "PV(rate:DBL, nper:INT, pmt:DBL, [fv:DBL], [type:DBL])")]
        PV,

        [TypeInfo(Description = "RATE( nper:INT, pmt:DBL, pv:DBL, [fv:DBL], [type:DBL], [guess:DBL] ) - Interest Rate: Calculates the interest rate for a loan or an investment.", Signature = "Rate(nper:INT, pmt:DBL, pv:DBL, [fv:DBL], [type:DBL], [guess:DBL])")]
        Rate,

        [TypeInfo(Description = "CONVERTRATE( rate:DBL, periodos:INT ) - Converts an interest rate to a different time period.", Signature = "ConvertRate(rate:DBL, periods:INT)")]
        ConvertRate,

        [TypeInfo(Description = "IRR( values:DBL, [guess:DBL] ) - Calculates the internal rate of return of an investment.", Signature = "IRR(values:DBL, [guess:DBL])")]
        IRR,

        [TypeInfo(Description = "MIRR( values:DBL, financeRate:DBL, reinvestRate:DBL ) - Modified Internal Rate of Return: Calculate the internal rate of return of an investment, taking cash financing and reinvestment rates into consideration.", Signature = "MIRR(values:DBL, financeRate:DBL, reinvestRate:DBL)")]
        MIRR,

        [TypeInfo(Description = "NPV( rate:DBL, values:DBL ) - Net Present Value: Calculates the net present value of an investment.", Signature = "NPV(rate:DBL, values:DBL)")]
        NPV,

        [TypeInfo(Description = "PAYBACK( rate:DBL, values:DBL ) - Payback: Calculates the payback of an investment involving an initial cost followed by series of equal payments.", Signature = "Payback(rate:DBL, values:DBL)")]
        Payback,
    }

    /// <summary>
    /// XLS is fixed at 0 and the rest count up from it, so CSV is 1, PDF is 4 and PNG is 7; adding
    /// a member anywhere but the end renumbers every member after it.
    /// </summary>
    public enum ExportFileType
    {
        XLS=0,
        CSV,
        RTF,
        TXT,
        PDF,
        XLSX,
        JPG,
        PNG
    }

    /// <summary>
    /// LocalMachine is 0, GoogleDocs is 1 and ECM is 2, so an unset destination reads as
    /// LocalMachine.
    /// </summary>
    public enum ExportDestination
    {
        LocalMachine = 0,
        GoogleDocs,
        ECM
    }

    /// <summary>
    /// Undefined is 0, so a status that was never assigned reads as not yet generated.
    /// </summary>
    public enum GenAsmStatus
    {
        Undefined, //não gerado
        Generated, //Gerado com sucesso 
        Running,   //Gerando neste momento
        Ignore,    //deve ser ignorado, pq rolou erro e nao deve ser gerado novamente
    }
}
