/*
 * Downloads a .vdm map file, decodes it into a DisplayMapData and sends it out as message 32770
 * once every cell is read. The file is little-endian. A header holds the grid size, the compressed
 * payload length, the real size and mMapMax, and the payload is a compressed block of fixed
 * 16-byte cell records. Any decoding failure is swallowed and no message is sent.
 */
using System;
using InterMsg;
using AFEngine;

namespace InterSource
{
    /// <summary>
    /// 加载地图数据流
    /// </summary>
    public class NetLoaderMapData
    {

        private DisplayMapData mapdata;
        public NetLoaderMapData()
        {
        }


        public void Load(string file)
        {
            // The .vdm extension is appended and the path is passed to the Loader as given.
            string url = file + ".vdm";

            LoadInfo info = new LoadInfo(url, WWWEnum.WWW, (int)StaticData.SourceLoderType.SYSSTREAM);
            info.Callback = processComplete;
            Loader.Instance.Load(info);
        }

        private void processComplete(object retVal,object param)
        {
            byte[] data = retVal as byte[];
            try
            {
                mapdata=new DisplayMapData();
                ByteArray ba = (ByteArray)data;
                ba.endian = Endian.LITTLE_ENDIAN;
                // Header layout: the grid width and height are 16-bit values at offset 20, and the
                // payload length sits 8 bytes later at offset 32. Real width, real height and
                // mMapMax follow as 32-bit ints, then 8 more bytes are skipped, so the payload
                // begins at offset 56.
                ba.position = 20;
                mapdata.mLogicWidth = ba.readUnsignedShort();
                mapdata.mLogicHeight = ba.readUnsignedShort();
                ba.position += 8;
                int totalLength = ba.readInt();

                ByteArray tmpba = new ByteArray();
                mapdata.mRealWidth = ba.readInt();
                mapdata.mRealHeight = ba.readInt();

                mapdata.mMapMax = ba.readInt();
                ba.position += 8;

                ba.readBytes(out tmpba, totalLength);

                tmpba.uncompress();
                tmpba.endian = Endian.LITTLE_ENDIAN;

                mapdata.mBkAreaData = new int[mapdata.mLogicWidth, mapdata.mLogicHeight];
                mapdata.mBkImgData = new int[mapdata.mLogicWidth, mapdata.mLogicHeight];

                mapdata.mFrAreaData = new int[mapdata.mLogicWidth, mapdata.mLogicHeight];
                mapdata.mFrImgData = new int[mapdata.mLogicWidth, mapdata.mLogicHeight];

                mapdata.mDefaultBlock = 0;

                mapdata.mBlockData = new bool[mapdata.mLogicWidth, mapdata.mLogicHeight];
                mapdata.mCoverData = new int[mapdata.mLogicWidth, mapdata.mLogicHeight];

                int i = 0;
                int j = 0;
                bool block = false;
                int bkaread, bkim, fraread, frim;

                int cover = 0;

                // Cells are stored column by column, with x in the outer loop and y in the inner.
                // Each record is five shorts (background area, background image, one skipped,
                // foreground area, foreground image), then six bytes of which only the last, the
                // cover byte, is kept.
                for (i = 0; i < mapdata.mLogicWidth; i++)
                {
                    for (j = 0; j < mapdata.mLogicHeight; j++)
                    {
                        bkaread = (tmpba.readShort());
                        bkim = (tmpba.readShort());
                        tmpba.readShort();

                        fraread = (tmpba.readShort());

                        frim = (tmpba.readShort());

                        // The top bit of the background image value is the block flag, and the low
                        // 15 bits minus one give the image index. Example: 0x8005 gives block =
                        // true and bkim = 4, and a raw value of 0 gives -1.
                        block = System.Convert.ToBoolean(bkim & 0x8000);
                        bkim = (bkim & 0x7fff) - 1;
                        frim = (frim & 0x7fff) - 1;

                        tmpba.readByte();
                        tmpba.readByte();
                        tmpba.readByte();
                        tmpba.readByte();
                        tmpba.readByte();

                        cover = tmpba.readByte();


                        mapdata.mBkAreaData[i, j] = bkaread;
                        mapdata.mBkImgData[i, j] = bkim;
                        mapdata.mFrAreaData[i, j] = fraread;
                        mapdata.mFrImgData[i, j] = frim;

                        mapdata.mBlockData[i, j] = block;
                        mapdata.mCoverData[i, j] = cover == 64 ? 1 : 0;

                    }
                }

                // Sent only after all cells are filled, so receivers get a complete grid.
                AFEngine.MsgDispatch.SendMsg(32770, mapdata, false);

                tmpba = null;
                ba = null;
            }
            catch
            {
            }

        }

        public void DestroyTheEnd()
        {
            // Drops the grids of the last decoded map. The object already sent in the message
            // loses them too, since it is the same instance.
            if (mapdata != null)
            {
                mapdata.mBkAreaData = null;
                mapdata.mBkImgData=null;
                mapdata.mFrAreaData=null;
                mapdata.mFrImgData=null;
                mapdata.mBlockData=null;
                mapdata.mCoverData = null;
                mapdata = null;
            }
        }

    }
}
