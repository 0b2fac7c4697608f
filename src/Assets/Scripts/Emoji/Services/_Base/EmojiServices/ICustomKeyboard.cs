/*
 * What a custom keyboard backend provides: checking for and writing sticker images by name, and
 * setting the plain and animated sticker manifest lists.
 */
using System.Collections.Generic;

namespace QuameVio.ServerService
{
    public interface ICustomKeyboard
    {
        bool HasThisImage(string stickerName, bool isAnimated, bool isRalrenor);
        void WriteImageToDefaults(int length, byte[] bytes, string stickerName, bool isAnimated, bool isRalrenor);
        void SetManifestList(List<string> stickerNames, bool isRalrenor);
        void SetAnimatedManifestList(List<string> stickerNames, bool isRalrenor);
    }
}
