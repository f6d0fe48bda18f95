// Stand-in for the callback-info classes of the Epic Online Services C# SDK that the SDK delegates
// held in 002_Replicator/src/Epic name (TitleStorage, UI, Sessions). Nothing calls those
// interfaces, so the classes carry no members.
namespace Epic.OnlineServices.TitleStorage
{
    public class QueryFileCallbackInfo { }
    public class QueryFileListCallbackInfo { }
    public class ReadFileCallbackInfo { }
    public class ReadFileDataCallbackInfo { }
    public class FileTransferProgressCallbackInfo { }
    public class DeleteCacheCallbackInfo { }
}

namespace Epic.OnlineServices.UI
{
    public class OnDisplaySettingsUpdatedCallbackInfo { }
    public class ShowFriendsCallbackInfo { }
    public class HideFriendsCallbackInfo { }
}

namespace Epic.OnlineServices.Sessions
{
    public class UpdateSessionCallbackInfo { }
    public class SessionSearchFindCallbackInfo { }
}
