namespace ScreenTimeMeterPc
{
    internal sealed class ActiveSample
    {
        public ActiveSample(int processId, string key, string label)
        {
            ProcessId = processId;
            Key = key;
            Label = label;
        }

        public int ProcessId { get; private set; }

        public string Key { get; private set; }

        public string Label { get; private set; }
    }
}
