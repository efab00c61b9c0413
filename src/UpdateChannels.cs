/*
 * Names the two update channels, release and beta.
 */
namespace Jalvivex.AgeInstaller
{
    public enum UpdateChannels
    {
        release,
        beta
    }
}
