/*
 * Contract for reading and writing a sequence as XML or through a MemoryStream.
 */
using System.Xml;
using System.IO;

public interface LoadSaveSequence {
 
    void ReadSequence(XmlTextReader rdr);
    void WriteSequence(XmlTextWriter writer);
    void ReadSequence(MemoryStream ms);
    void WriteSequence(MemoryStream ms);
}
