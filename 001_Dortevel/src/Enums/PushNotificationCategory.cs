/*
 * Push notification categories with fixed integer codes. Codes skip 13, 18–19 and 21–29, and none
 * is zero, so a default value names no member.
 */
namespace Dortevel.Enums
{
    public enum PushNotificationCategory
    {
        SoloHoy = 1,
        Detallada = 2,
        Pop = 3,
        PaginaWeb = 4,
        AppRate = 5,
        AppReward = 6,
        AppOferts = 7,
        AppProducts = 8,
        StoredOferts= 9,
        NewLevel = 10,
        MyBuys= 11,
        MyOfferts= 12,
        Stores= 14,
        MyLevel = 15,
        Home= 16,
        StoresTerrazas=17,
        NPS=20,
        Membership=30,
    }
}
