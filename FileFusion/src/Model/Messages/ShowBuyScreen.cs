/*
 * Message with no data; receiving its type alone is the request to show the buy screen.
 */
namespace FileFusion.Model.Messages;

public class ShowBuyScreen
{
    public ShowBuyScreen() { }
}
