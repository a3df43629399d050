/*
 * A constructed pit that refuses damage while any of its connectors reports not valid, showing a
 * short notification instead. Otherwise the damage goes to the base construction.
 */
namespace Prinelix.Crafting
{
    public class Construction_PIT : Constructing
    {
        public override void Damage(float damage)
        {
            foreach (var connector in MyConnectors)
            {
                if (!connector.IsValid)
                {
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. Another crafted item depends on it.", 2f);
                    return;
                }
            }

            base.Damage(damage);
        }
    }
}
