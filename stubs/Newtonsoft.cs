// Stand-in for the four Newtonsoft.Json types that src/Newtonsoft/Json/JsonTypes.cs names and the real
// package does not make accessible (declarations only; nothing uses them).
namespace Newtonsoft.Json.Converters
{
    internal interface IXmlNode { }
}

namespace Newtonsoft.Json.ObservableSupport
{
    public class AddingNewEventArgs { }

    public class NotifyCollectionChangedEventArgs { }

    public class PropertyChangingEventArgs { }
}
