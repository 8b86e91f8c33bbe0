// Stand-in for the remote-display SDK: the data types that session calls and events carry.
using System.Collections.Generic;
using System.Linq;

namespace EvteTo.Horizon.Client.SDK
{
    public struct HorizonSize
    {
        public HorizonSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class HorizonWebrtcSharingRequest
    {
        public string token;
        public bool silent;
        public bool requireReconnect;
    }

    public class HorizonWebrtcSharingResult
    {
        public string token;
        public HorizonWebrtcSharingPerm permission;
    }

    public enum HorizonWebrtcSharingPerm
    {
        Default,
        Enabled,
        Disabled,
        ALLOW,
        DENY
    }

    public class HorizonFolderRedirectionSetting
    {
        public bool AccessRemovable { get; private set; }
        public IReadOnlyList<string> Directories { get; private set; } = new List<string>();

        public void Initialize(bool accessRemovable, IEnumerable<string> directories)
        {
            AccessRemovable = accessRemovable;
            Directories = directories?.ToList() ?? new List<string>();
        }
    }

    public enum HorizonFolderRedirectionMode
    {
        None,
        Driver
    }

    public class HorizonAppSignInWindowRequest
    {
        public bool isShow;
        public int width;
        public int height;
    }

    public class HorizonHotKey
    {
        public int key;
        public int modifier;
    }

    public enum HorizonNetworkQuality
    {
        HORIZON_NETWORK_QUALITY_POOR,
        HORIZON_NETWORK_QUALITY_FAIR,
        HORIZON_NETWORK_QUALITY_UNSTABLE
    }

    public interface IHorizonNetworkQualityState
    {
        HorizonParameters Parameters { get; }
    }

    public class HorizonNetworkQualityState : IHorizonNetworkQualityState
    {
        public HorizonParameters Parameters { get; } = new HorizonParameters();
    }

    public class HorizonParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public T GetValue<T>(string name)
        {
            if (!values.TryGetValue(name, out var value) || value == null)
            {
                return default;
            }
            return (T)value;
        }

        public void SetValue(string name, object value) => values[name] = value;
    }
}
