// Stand-in for Steamworks.NET's SteamUtils image calls. There are no avatar images here
// (SteamFriends hands out image handle 0, "no avatar"), so no image handle is found.

namespace Steamworks
{
	public static class SteamUtils
	{
		public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
		{
			pnWidth = 0;
			pnHeight = 0;
			return false;
		}

		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
		{
			return false;
		}
	}
}
