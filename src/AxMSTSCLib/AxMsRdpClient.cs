namespace AxMSTSCLib
{
    /// <summary>
    /// The control with the extended disconnect reason. Its events reach it through
    /// AxMsRdpClientEventMulticaster.
    /// </summary>
    public class AxMsRdpClient : AxMsTscAx
    {
        public int ExtendedDisconnectReason
        {
            get { return this.ocx.ExtendedDisconnectReason; }
        }

        protected override MSTSCLib.IMsTscAxEvents CreateSink()
        {
            return new AxMsRdpClientEventMulticaster(this);
        }
    }
}
