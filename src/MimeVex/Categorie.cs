/*
 * Represents a node of a category tree and reads or writes it, with its whole subtree, either as
 * XML or as a binary stream through SequenceManager. Each node keeps its children keyed by label,
 * a parent link and an id. Reading a node builds its children recursively and registers each child
 * in CategoriesManager.mAllCategoriesByID, while the caller registers the node it started from.
 * Files older than version 1.3 carry no id, so a fresh GUID is made for them.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DaldeVio;
using System;

namespace MimeVex
{
	[System.Serializable]
	public class Categorie : LoadSaveSequence
	{
		public Dictionary<string, Categorie> mChilds=new Dictionary<string, Categorie>();
		public string mID;
		public string mLabel;
		public Categorie mParent;

		public Categorie(Categorie parent_cat,string label)
		{
			Init(parent_cat, label);
		}

		/// <summary>
		/// ReadSequence runs first so that Init can reuse the label and id it has just read. Init
		/// then only adds the parent link.
		/// </summary>
		public Categorie(XmlTextReader rdr,Categorie parent_cat)
		{
			ReadSequence (rdr);
			Init(parent_cat, mLabel, mID);
		}

		public Categorie(MemoryStream ms,Categorie parent_cat)
		{
			ReadSequence(ms);
			Init(parent_cat, mLabel, mID);
		}

		public void Destroy()
		{
			foreach (KeyValuePair<string, Categorie> kv in mChilds)
				kv.Value.Destroy ();
			mChilds.Clear ();
		}

		public override string ToString ()
		{
			// Only one parent level is shown. For example, child "B" under "A" gives "A / B", and
			// a top category gives just its label.
			string name=(mParent!=null?mParent.mLabel+CategoriesManager.mSpecialCharacterSep0:string.Empty)+mLabel;
			return name;
		}

		public void Init (Categorie parent_cat,string label)
		{
			mLabel = label;
			mParent = parent_cat;
			// Each new category gets a fresh GUID, so ids stay distinct even when labels repeat in
			// different branches.
			mID = System.Guid.NewGuid().ToString ();
		}

		public void Init(Categorie parent_cat,string label,string id)
		{
			mLabel = label;
			mParent = parent_cat;
			mID = id;
		}

		public virtual void ReadSequence(XmlTextReader rdr)
		{
			SequenceManager.ReadUntilNextElement (rdr, "CATEGORIE");

			mLabel = rdr.GetAttribute ("mLabel");
			if (SequenceManager.mCurrentSequenceFileVersion >= 1.3f)
				mID = rdr.GetAttribute ("mID");
			else
				mID = System.Guid.NewGuid().ToString ();
			
			// Count is the number of child CATEGORIE elements that follow. The same reader is
			// passed to each child in turn, so children must appear in the order they were
			// written.
			int nbChilds = int.Parse (rdr.GetAttribute ("Count"));

			// The map is cleared before refilling, so a reused node does not keep old children.
			mChilds.Clear();

			for (int j = 0; j < nbChilds; j++) 
			{
				Categorie c = new Categorie (rdr, this);
				CategoriesManager.mAllCategoriesByID.Add (c.mID, c);
				// Dictionary.Add throws if a child label repeats under this node or an id is
				// already registered.
				mChilds.Add(c.mLabel,c);
			}

		}

		public virtual void WriteSequence(XmlTextWriter writer)
		{
			writer.WriteStartElement("CATEGORIE");

			SequenceManager.WriteAttribute (writer, "mLabel", mLabel + string.Empty);
			SequenceManager.WriteAttribute (writer, "mID", mID + string.Empty);
			SequenceManager.WriteAttribute(writer, "Count", mChilds.Count + string.Empty);

			foreach (KeyValuePair<string, Categorie> kv in mChilds) 
				kv.Value.WriteSequence (writer);

			writer.WriteEndElement();
		}

		public virtual void WriteSequence(MemoryStream ms)
		{
			// The field order here (label, id, child count, then children) must match
			// ReadSequence(MemoryStream) exactly.
			SequenceManager.WriteString (ms, mLabel);
			SequenceManager.WriteString (ms, mID);
			SequenceManager.WriteInt (ms, mChilds.Count);

			foreach (KeyValuePair<string, Categorie> kv in mChilds) 
				kv.Value.WriteSequence (ms);
		}

		public virtual void ReadSequence(MemoryStream ms)
		{
			mLabel = SequenceManager.ReadString (ms);

			if (SequenceManager.mCurrentSequenceFileVersion >= 1.3f)
				mID = SequenceManager.ReadString (ms);
			else
				mID = System.Guid.NewGuid().ToString ();
			
			// As in the XML reader, the child count tells how many nested records follow in the
			// stream.
			int nbChilds = SequenceManager.ReadInt (ms);

			mChilds.Clear();

			for (int j = 0; j < nbChilds; j++) 
			{
				Categorie c = new Categorie (ms, this);
				CategoriesManager.mAllCategoriesByID.Add (c.mID, c);
				mChilds.Add(c.mLabel,c);
			}
	
		}
	}
}
