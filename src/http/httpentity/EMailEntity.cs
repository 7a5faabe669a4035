namespace QGWinClass.http.httpentity
{
    /// <summary>
    /// Plain holder for send, receive and password strings, with no checks on the values.
    /// </summary>
    public class EMailEntity
    {
        private string send;

        public string Send
        {
            get { return send; }
            set { send = value; }
        }
        private string receive;

        public string Receive
        {
            get { return receive; }
            set { receive = value; }
        }
        private string password;

        public string Password
        {
            get { return password; }
            set { password = value; }
        }
    }
}
