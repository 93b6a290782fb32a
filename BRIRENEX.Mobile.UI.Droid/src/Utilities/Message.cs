/*
 * Parses a raw message of the form "Title: text (code)" into a title, a text and a numeric code;
 * without a title it falls back to an empty title, and without a code to code 0.
 */
namespace BRIRENEX.Mobile.UI.Droid.Utilities
{
    public class NotificationMessages
    {
        public string Messages { get; set; }
    }

    public class Message
    {
        private string _title;

        public Message(string message)
        {
            // Splitting at the first colon only keeps any later colons inside the text: "Login:
            // Bad password (401)" gives title "Login", code 401 and text "Bad password " with the
            // space before the code kept.
            var sections = message.Split(new[] { ':' }, 2);
            Code = 0;
            Text = sections.Length == 2 ? sections[1].Trim() : sections[0].Trim();

            if (Text.EndsWith(")"))
            {
                //search for numeric error code at the end of the text
                var parts = Text.Split(new[] { '(' });
                var right = parts[parts.Length - 1];
                int code;
                if (int.TryParse(right.TrimEnd(')'), out code))
                {
                    Code = code;

                    //remove code from message text
                    Text = Text.Replace("(" + Code.ToString() + ")", "");
                }
            }
            Title = sections.Length == 2 ? sections[0].Trim() : "";
        }

        public int Code { get; set; }
        public string Text { get; set; }
        public string Title
        {
            get
            {
                // A title that is null or empty reads back as "Error".
                if (string.IsNullOrEmpty(_title))
                {
                    return "Error";
                }
                else
                {
                    return _title;
                }
            }
            set { _title = value; }
        }
    }
}
