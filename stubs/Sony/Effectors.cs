// Stand-in for the publisher layer's analytics enums Sony.StoreEffectorEnum, CurrencyEffectorEnum, FacebookEffectorEnum.
namespace Sony
{
    public enum StoreEffectorEnum
    {
        OPEN,
        CLOSE,
        ATTEMPT,
        PURCHASE
    }

    public enum CurrencyEffectorEnum
    {
        BOOSTERREFUND,
        BUYBONUSSCORE,
        BUYCOINS,
        BUYDOUBLEBOXES,
        BUYEXTRATIME,
        BUYGEMS,
        BUYHEARTS,
        BUYRAINBOWQUEUE,
        BUYSECONDCHANCE,
        BUYSUPERFILL,
        DAILYGIFT,
        EXTRA_EMOJI,
        FACEBOOK_FRIEND,
        FACEBOOK_LOGIN,
        HEART_SLOT_EXTENSION,
        INGAME_BOX,
        SPEND_HEART,
        SWAPMISSION,
        USERLEVELUP
    }

    public enum FacebookEffectorEnum
    {
        LOGIN,
        SHARE
    }
}
