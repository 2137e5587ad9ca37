/// <summary>
/// Plain data record for one cash-out option, with three string constants for mode values; the
/// trailing comments give the matching snake_case server keys.
/// </summary>
public class CashItemInfo
{
    public static readonly string MODE_OPEN = "open";
    public static readonly string MODE_ORDER = "order";
    public static readonly string MODE_ORDEROPEN = "order_open";

    public int id;
    public string cashMode;
    public float money;
    public int clockIndays;    // clock_indays
    public int weigh;
    public string cashDesc;    // cash_desc
    public bool disabled;
}
