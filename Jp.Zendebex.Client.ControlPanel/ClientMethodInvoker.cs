namespace Jp.Zendebex.Client.ControlPanel
{
    /// <summary>
    /// Work run by Client.InvokeClientMethod on a background thread; its result is sent to the page.
    /// </summary>
    public delegate object ClientMethodInvoker();
}
