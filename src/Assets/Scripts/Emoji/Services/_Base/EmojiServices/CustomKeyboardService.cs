// Stand-in for the native custom-keyboard plugin: keeps the stickers written to it; the manifests go nowhere (see DESIGN.md).
using System.Collections.Generic;

namespace QuameVio.ServerService
{
    public class CustomKeyboardService : ICustomKeyboard, IService
    {
        private readonly Dictionary<string, byte[]> m_images = new Dictionary<string, byte[]>();

        public bool HasThisImage(string stickerName, bool isAnimated, bool isRalrenor)
        {
            return m_images.ContainsKey(stickerName);
        }

        public void WriteImageToDefaults(int length, byte[] bytes, string stickerName, bool isAnimated, bool isRalrenor)
        {
            m_images[stickerName] = bytes;
        }

        public void SetManifestList(List<string> stickerNames, bool isRalrenor)
        {
        }

        public void SetAnimatedManifestList(List<string> stickerNames, bool isRalrenor)
        {
        }
    }
}
