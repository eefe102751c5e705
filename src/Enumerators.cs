/*
 * Holds the option lists the tool picks from: interface language, number notation, panel kind,
 * parameter direction, sliding menu state, message buttons and answers, variable type and
 * measurement unit. Most lists start at zero with None, Nothing or a first member, so a field left
 * at its default already holds a legal value. Members shown to the user carry either fixed
 * Description text or a DescriptionFromResources key into Properties.Resources, which gives them a
 * label apart from the member name.
 */
using System;


namespace CanSnifferWPF
{
    /// <summary>
    /// Each member is tied to a key string in Properties.Resources rather than to its own name, and
    /// the key may differ from the name, as NoneLanguage for None shows.
    /// </summary>
    public enum LanguageVersions
    {
        [DescriptionFromResources(typeof(Properties.Resources), "NoneLanguage")]
        None = 0,
        [DescriptionFromResources(typeof(Properties.Resources), "English")]
        English,
        [DescriptionFromResources(typeof(Properties.Resources), "Polish")]
        Polish
    }

    /// <summary>
    /// None at zero means no notation is chosen, so a default field can be told apart from Decimal
    /// (1) or Hexadecimal (2).
    /// </summary>
    public enum NumberNotations
    {
        None = 0,
        Decimal,
        Hexadecimal        
    }

    /// <summary>
    /// Implicit numbering gives Terminal 1 through Parameters 5, and inserting a member in the
    /// middle would renumber every later one.
    /// </summary>
    public enum PanelTypes
    {
        None = 0,
        Terminal,
        SimplifiedTerminal,
        NewTerminal,
        DashBoard,
        Parameters
      
    }

    /// <summary>
    /// Receive and Transmit are 1 and 2, which leaves 0 for a parameter with no direction set.
    /// </summary>
    public enum ParameterTypes
    {
        None = 0,
        Receive,
        Transmit
    }

    /// <summary>
    /// Hidden and Open are the two resting states and Opening and Hiding the two in-between ones,
    /// while None at 0 is the value before any state is set.
    /// </summary>
    public enum SlidingMenuState
    {
        None = 0,
        Hidden,
        Open,
        Opening,
        Hiding      
    }

    /// <summary>
    /// None at 0 keeps an unanswered result apart from a real answer, whereas in UserMessageChoices
    /// OK itself is 0.
    /// </summary>
    public enum UserChoices
    {
        None = 0,
        OK,
        Yes,
        No,
        Cancel
    }

    /// <summary>
    /// There is no None here, so a default value of this type means a single OK button.
    /// </summary>
    public enum UserMessageChoices
    {  
        OK = 0,
        OKCancel,
        YesNo,
        YesNoCancel
    }
    /// <summary>
    /// Warning is 0 and is therefore the default kind of message.
    /// </summary>
    public enum UserMessageTypes
    {
        Warning = 0,
        Error,
        Question,
        Information
    }

    /// <summary>
    /// NaturalNumber is 0, so an unset variable type reads as a natural number; its labels come
    /// from resource keys of the same names.
    /// </summary>
    public enum VariableTypes
    {
        [DescriptionFromResources(typeof(Properties.Resources), "NaturalNumber")]
        NaturalNumber = 0,
        [DescriptionFromResources(typeof(Properties.Resources), "IntegerNumber")]
        IntegerNumber,
        [DescriptionFromResources(typeof(Properties.Resources), "RealNumber")]
        RealNumber
    }

    /// <summary>
    /// Definition based on ISO 15031-5
    /// http://en.wikipedia.org/wiki/OBD-II_PIDs#Service_01_other_PID_.28hex.29
    /// </summary>
    public enum UnitsEnumerator
    {
        /// <summary>
        /// Nothing at 0 is the default unit and shows as a dash.
        /// </summary>
        [System.ComponentModel.Description("-")]
        Nothing = 0,
        /// <summary>
        /// Units are grouped by quantity in steps of ten, and only the first of each group is
        /// numbered by hand; the rest count up by one, so r_s is 11, mV is 21 and kV is 22.
        /// </summary>
        [DescriptionFromResources(typeof(Properties.Resources), "RPM")]
        RPM = 10,
        [DescriptionFromResources(typeof(Properties.Resources), "RPS")]
        r_s,
        [System.ComponentModel.Description("V")]
        V = 20,
        [System.ComponentModel.Description("mV")]
        mV,
        [System.ComponentModel.Description("kV")]
        kV,
        [System.ComponentModel.Description("A")]
        A = 30,
        [System.ComponentModel.Description("mA")]
        mA,
        [System.ComponentModel.Description("kA")]
        kA,
        [System.ComponentModel.Description("g")]
        g = 40,
        [System.ComponentModel.Description("mg")]
        mg,
        [System.ComponentModel.Description("kg")]
        kg,
        [System.ComponentModel.Description("dag")]
        dag,
        [System.ComponentModel.Description("W")]
        W = 50,
        [System.ComponentModel.Description("kW")]
        kW,
        [System.ComponentModel.Description("KM")]
        KM,
        [System.ComponentModel.Description("%")]
        Percent = 60,
        /// <summary>
        /// This label holds a per-mille sign, and it and the other labels with °, ³, Ω or · need
        /// the file saved in an encoding that keeps these characters.
        /// </summary>
        [System.ComponentModel.Description("‰")]
        Promil,
        [System.ComponentModel.Description("ppm")]
        ppm,
        [System.ComponentModel.Description("Nm")]
        Nm = 70,
        [System.ComponentModel.Description("lb·ft")]
        lbft,
        [System.ComponentModel.Description("kGm")]
        kgfm,
        /// <summary>
        /// Pressure has eight members, 80 to 87, and the next group starts at 100, so no value from
        /// 90 to 99 is used.
        /// </summary>
        [System.ComponentModel.Description("Pa")]
        Pa = 80,
        [System.ComponentModel.Description("kPa")]
        kPa,
        [System.ComponentModel.Description("hPa")]
        hPa,
        [System.ComponentModel.Description("bar")]
        bar,
        [System.ComponentModel.Description("mmHg")]
        mmHg,
        [System.ComponentModel.Description("psi")]
        psi,
        [System.ComponentModel.Description("mbar")]
        mbar,
        [System.ComponentModel.Description("MPa")]
        MPa,
        [System.ComponentModel.Description("°C")]
        Celsius = 100,
        [System.ComponentModel.Description("K")]
        Kelvin,
        [System.ComponentModel.Description("°F")]
        Fahrenheit,
        [System.ComponentModel.Description("s")]
        sec = 110,
        [System.ComponentModel.Description("ms")]
        msec,
        [System.ComponentModel.Description("h")]
        hour,
        [System.ComponentModel.Description("min")]
        min,
        [System.ComponentModel.Description("m³/h")]
        m3_h = 120,
        /// <summary>
        /// Adding a member inside a group shifts the later ones in it, for example a new unit after
        /// m3_h would turn l_min from 121 into 122.
        /// </summary>
        [System.ComponentModel.Description("l/min")]
        l_min,
        [System.ComponentModel.Description("m³/s")]
        m3_s,
        [System.ComponentModel.Description("l/h")]
        l_h,
        [System.ComponentModel.Description("g/dm³")]
        g_dm3 = 130,
        [System.ComponentModel.Description("kg/m³")]
        kg_m3,
        [System.ComponentModel.Description("g/s")]
        g_s = 140,
        [System.ComponentModel.Description("kg/h")]
        kg_h,
        [System.ComponentModel.Description("g/min")]
        g_min,
        [System.ComponentModel.Description("g/h")]
        g_h,
        [System.ComponentModel.Description("kg/s")]
        kg_s,
        [System.ComponentModel.Description("m³")]
        m3 = 150,
        [System.ComponentModel.Description("dm³")]
        dm3,
        [System.ComponentModel.Description("mm³")]
        mm3,
        [System.ComponentModel.Description("cm³")]
        cm3,
        [System.ComponentModel.Description("m")]
        m = 160,
        [System.ComponentModel.Description("mm")]
        mm,
        [System.ComponentModel.Description("cm")]
        cm,
        [System.ComponentModel.Description("km")]
        km,
        [System.ComponentModel.Description("°")]
        Degree = 170,
        [System.ComponentModel.Description("rad")]
        Radian,
        [System.ComponentModel.Description("Hz")]
        Hz = 180,
        [System.ComponentModel.Description("kHz")]
        kHz,
        [System.ComponentModel.Description("MHz")]
        MHz,
        [System.ComponentModel.Description("Ω")]
        Ohm = 190,
        [System.ComponentModel.Description("kΩ")]
        kOhm,
        [System.ComponentModel.Description("MΩ")]
        MOhm,
        [System.ComponentModel.Description("m/s")]
        m_s = 200,
        [System.ComponentModel.Description("km/h")]
        km_h,
        [System.ComponentModel.Description("mph")]
        mph,
        [System.ComponentModel.Description("kg/kWs")]
        kg_kWs = 210,
        [System.ComponentModel.Description("kg/kWh")]
        kg_kWh,
        [System.ComponentModel.Description("g/kWh")]
        g_kWh,
        [System.ComponentModel.Description("kJ/kg")]
        kJ_kg = 220,
        [System.ComponentModel.Description("MJ/kg")]
        MJ_kg,
        /// <summary>
        /// km_l at 230 and kgm2 at 240 each form a group of one.
        /// </summary>
        [System.ComponentModel.Description("km/l")]
        km_l = 230,        
        [System.ComponentModel.Description("kg·m²")]
        kgm2 = 240,
        /// <summary>
        /// The energy units are all numbered by hand from 250 to 256, so their values do not depend
        /// on their order, and a new one needs a free number picked for it.
        /// </summary>
        [System.ComponentModel.Description("J")]     
        J = 250,
        [System.ComponentModel.Description("kJ")]
        kJ = 251,
        [System.ComponentModel.Description("MJ")]
        MJ = 252,
        [System.ComponentModel.Description("cal")]
        cal = 253,
        [System.ComponentModel.Description("kcal")]
        kcal = 254,
        [System.ComponentModel.Description("kWh")]
        kWh = 255,
        /// <summary>
        /// kWs closes the list at 256, the highest value in the enum.
        /// </summary>
        [System.ComponentModel.Description("kWs")]
        kWs = 256
    }
}
