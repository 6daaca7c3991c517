/*
 * Declares handler signatures that receive a sender and download or deployment event arguments.
 */
using Client.Legacy;

namespace Client.Legacy
{
    public delegate void DownloadProgressHandler(object sender, DownloadEventArgs e);
    public delegate void DeploymentProgressHandler(object sender, DeploymentClientEventArgs e);
}
