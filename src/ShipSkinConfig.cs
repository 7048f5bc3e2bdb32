/// <summary>
/// Ship skin names, and skin unlock methods numbered from one, so a zero value names no method.
/// </summary>
public enum eShipName
{
    Rocket,
    Cat,
    Alien,
    Robot,
    Frige,
    Taxi,
    Guitar,
    HotDog,
    Elevator,
    Mummy,
    WC,
    Wig,
    ComingSoon,
}

public enum eShipSkinOpenMethod
{
    Stars = 1,
    Ads = 2,
    RealMoney = 3,
    DailyBonus = 4,
    ShipItems = 5,
}
