// Stand-in for the phone's on-screen keyboard (XNA's Guide), which MonoGame does not have:
// it shows the prompt on the terminal and reads the name from standard input on a background
// task, so the caller goes on at once as on the phone. End of input gives null, as a cancelled
// keyboard does.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine(title);
            Console.WriteLine(description);
            var input = Task.Factory.StartNew(_ => Console.ReadLine(), state);
            input.ContinueWith(done => callback(done));
            return input;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }
}
