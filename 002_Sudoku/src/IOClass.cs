/*
 * Opens files for binary writing and shared reading, and can sum a whole file into one 32-bit
 * value.
 */
using System.IO;
class FileWriter:BinaryWriter
{
public FileWriter(string path):base(
new FileStream(path,FileMode.Create,
FileAccess.Write))
{}
}
class FileReader :BinaryReader
{
public FileReader(string path):base(
new FileStream(path,FileMode.Open,FileAccess.Read,FileShare.Read))
{}
public int Read(byte[] bytes)
{
return Read(bytes,bytes.Length);
}
public int Read(byte[] bytes,int count)
{
return base.Read(bytes,0,count);
}
public uint GetMedia()
{
int size=(int)BaseStream.Length;
byte[] vector=new byte[size];
size=Read(vector,size);
uint media=0;
if(size<0||size>vector.Length)
size=vector.Length;
for(int cycle=0;cycle<size;cycle++)
media+=((uint)vector[cycle])<<cycle%24;
return media;
}
}
