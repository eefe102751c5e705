/*
 * Stand-in for the outside XML configuration library: part of the program imports it as
 * OblaLia.XMLLibrary and part as MPProject.XMLLibrary. The types live once (ISaveable in
 * MPProject.XMLLibrary, the rest in OblaLia.XMLLibrary); these aliases let both groups of files
 * name the same types, so one saver and one set of sections pass between them.
 */
global using XMLSaver = OblaLia.XMLLibrary.XMLSaver;
global using ISaveable = MPProject.XMLLibrary.ISaveable;
global using IExtendedXmlSerializable = OblaLia.XMLLibrary.IExtendedXmlSerializable;
global using XMLObjectSerializer = OblaLia.XMLLibrary.XMLObjectSerializer;
global using XmlPropertiesSerializer = OblaLia.XMLLibrary.XmlPropertiesSerializer;
global using FirstLineStringWriter = OblaLia.XMLLibrary.FirstLineStringWriter;
