/*
 * Kinds of app event, such as reaching a level, purchasing or unlocking an achievement; values
 * follow declaration order from 0.
 */
namespace Belsavel.Social
{
    public enum AppEventType
    {
        AchievedLevel,
        ActivatedApp,
        AddedPaymentInfo,
        AddedToCart,
        AddedToWishlist,
        CompletedRegistration,
        CompletedTutorial,
        InitiatedCheckout,
        Purchased,
        Rated,
        Searched,
        SpentCredits,
        UnlockedAchievement,
        ViewedContent
    }
}
