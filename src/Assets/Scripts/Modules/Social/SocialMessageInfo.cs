/*
 * Plain data for social inbox messages. The struct pairs an item type with a quantity, and the
 * class groups a user id, an item list, a message id and a message type. Both override ToString to
 * give readable text.
 */
namespace QuameVio.ServerService
{
    using System.Collections.Generic;

    public struct SocialMessageItem
    {
        public int itemType;
        public int quantity;

        public override string ToString()
        {
            return string.Format("[itemType={0}, quantity={1}]", itemType, quantity);
        }
    }

    public class SocialMessageInfo
    {
        private MessageType m_messageType;
        private string m_userID = string.Empty;
        /// <summary>
        /// Starts as an empty list, so Count and ToString work on a message built with the
        /// parameterless constructor.
        /// </summary>
        private List<SocialMessageItem> m_items = new List<SocialMessageItem>();
        private string m_messageId = string.Empty;

        public SocialMessageInfo()
        {

        }

        /// <summary>
        /// Copy constructor: the copy shares the original's Items list instance, so adding an item
        /// through one message changes the other. A null argument throws before any field is set.
        /// </summary>
        public SocialMessageInfo(SocialMessageInfo myClone) : this(myClone.UserID, myClone.Items, myClone.MessageId, myClone.MessageType)
        {

        }

        public SocialMessageInfo(string userId, List<SocialMessageItem> items, string messageId, MessageType messageType)
        {
            this.UserID = userId;
            this.Items = items;
            this.MessageId = messageId;
            this.MessageType = messageType;
        }

        public string UserID
        {
            get { return m_userID; }
            set { m_userID = value; }
        }

        public List<SocialMessageItem> Items
        {
            get { return m_items; }
            set { m_items = value; }
        }

        public string MessageId
        {
            get { return m_messageId; }
            set { m_messageId = value; }
        }

        public MessageType MessageType
        {
            get
            {
                return m_messageType;
            }
            set
            {
                m_messageType = value;
            }
        }

        public override string ToString()
        {
            // Example: two items give "(2), [itemType=3, quantity=1], [itemType=5, quantity=2]",
            // with the count first and then each item in list order.
            string items = "(" + Items.Count + ")";
            if (Items.Count > 0)
            {
                foreach (var it in Items)
                {
                    items += ", " + it.ToString();
                }
            }
            return string.Format("[SocialMessageInfo: UserID={0}, Items={1}, MessageId={2}, MessageType={3}]", UserID, items, MessageId, MessageType.ToString());
        }
        
    }
}
