/*
 * Pairs a native image file with the list of strings that NativeImage.OpenImage returns for it.
 * The Category and Description attributes group the two properties under headings in a property
 * grid. Both the FileInfo and the path constructors open the image by file name and directory. The
 * parameterless constructor leaves both properties null.
 */
using System;

namespace System.Runtime.InteropServices.PlatformInvoke
{
    public class ImageInformation
    {
        [System.ComponentModel.Category("Image Information")]
        [System.ComponentModel.Description("Returns the Native Image File")]
        public System.IO.FileInfo Image { get; set; }

        [System.ComponentModel.Description("Returns the list of members inside the image")]
        [System.ComponentModel.Category("Member Information")]
        public System.Collections.Generic.List<String> Methods { get; set; }

        public ImageInformation()
        { }

        public ImageInformation(System.IO.FileInfo image)
        {
            Image = image;
            // The list is filled from the sequence that OpenImage returns; any exception from
            // OpenImage leaves the constructor.
            Methods = new System.Collections.Generic.List<String>(
                NativeImage.OpenImage(image.Name, image.DirectoryName)
                );
        }

        public ImageInformation(String fileName)
        {
            // The path is wrapped in a FileInfo first, so Name and DirectoryName come from it,
            // just as in the FileInfo constructor.
            Image = new System.IO.FileInfo(fileName);
            Methods = new System.Collections.Generic.List<String>(
                NativeImage.OpenImage(Image.Name, Image.DirectoryName)
                );
        }
    }
}
