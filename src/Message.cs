namespace tailcat
{
    //Simulates the C enums nicely
    public enum MessageID
    {
        /// <summary>
        /// Values are implicit and start at zero, so inserting or reordering names shifts the
        /// number of every later entry.
        /// </summary>
        TOUCHING_ENEMY,
        TOUCHING_ENVIRONMENT,
        TOUCHING_ITEM,
        TOUCHING_TAIL,
        TOUCHING_TEXTBOX,
        TOUCHING_PLAYER,
        REPORTPOSITION,
        GET_PLAYER_POSITION,
        NEXT_TEXTBOX,
        IN_SUCK_RANGE,
        DIE,
        STARTVELX,
        ENDVELX,
        STARTVELY,
        ENDVELY,
        TAILATTACK,
        RESETPLAYER,
        ACTIVATE_BBS_CAPTAIN,
        TOUCHING_PROJECTILE,
        UPGRADE_AMIRITE,
        SHOTSTATE,
        TOUCHING_SCENERY,
        ENEMY_EATEN
        
    }

    // The message class is used to store and handle each message that is sent out, and simplifies that the objects don't have to 
    // parse its value after it has sent a message.
    // Sending a message hands it directly to the receiver's message handler.
    public class Message
    {
        private MessageID m_messageID;
        private object m_data;
        private GameObject m_sender;
        private GameObject m_receiver;
        public float value;

        public Message(MessageID messageID, object data, GameObject sender, GameObject receiver)
        {
            m_messageID = messageID;
            m_data = data;
            m_sender = sender;
            m_receiver = receiver;
            value = 0;
        }

        /// <summary>
        /// Convenience overload that wraps the four arguments in a new Message, so every call
        /// allocates one.
        /// </summary>
        public static void sendMessage(MessageID message, object data, GameObject sender, GameObject receiver)
        {
            sendMessage(new Message(message, data, sender, receiver));
        }

        public static void sendMessage(Message message)
        {
            // Nothing is queued here; the call goes straight to the receiver, and a null receiver
            // throws before anything is delivered.
            message.m_receiver.handleMessage(message);
        }

        public MessageID Id { get { return m_messageID; } set { this.m_messageID = value; } }
        public object Data { get { return m_data; } set { this.m_data = value; } }
        public GameObject Reciever { get { return m_receiver; } set { this.m_receiver = value; } }
        public GameObject Sender { get { return m_sender; } set { this.m_sender = value; } }


    }
}
