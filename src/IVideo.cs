/// <summary>
/// Marks the rewarded-video players of every network (VideoBase, ApplovinVideo, MaioVideo).
/// Nothing calls through it: VideoAdManager holds each player by its own type.
/// </summary>
public interface IVideo
{
}
