/*
 * Validates an XML file against an XSD schema file and keeps the outcome in fields read through
 * properties. Callers must call Init, then AddTargetNamespaces, then Validate. Once an error is
 * set, the later steps do nothing. Failures are stored as messages instead of being thrown, and
 * CloseStreams releases the streams Init opened.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Runtime.InteropServices;

namespace Jallevo.XML.Utilities
{
	[ProgId("Jallevo.XML.Utilities")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SchemaValidator
	{
		/// <summary>
		/// Starts true, so XMLFileIsValid reports true before Validate has run.
		/// </summary>
		private bool isValid = true;
		private bool errorState = false;
		private string failureMessage = "";
		private string xmlFileName = null ;
		private string schemaFileName = null ;
		private XmlDocument xdoc = new XmlDocument();
		private XmlSchemaSet scoll = new XmlSchemaSet();
		private XmlTextReader schReader = null;
		private StreamReader sr = null ;
		private StreamReader sch = null ;
		private StreamReader xmlReader = null ;
		private XmlReader xreader = null ;



		public bool Error
		{
			get
			{
				return errorState;
			}
		}

		public string FailureMessage
		{
			get
			{
				return failureMessage;
			}
		}


		public bool ErrorState
		{
			get
			{
				return errorState;
			}
		}

		/// <summary>
		/// Any setup or runtime error reads as not valid; otherwise this returns the result of
		/// Validate.
		/// </summary>
		public bool XMLFileIsValid 
		{
			get
			{
				if (!errorState)
				{
					return isValid;
				}
				else
				{
					return false;
				}
			}
		}

		public string XMLFileName
		{
			get
			{
				return xmlFileName;
			}
		}

		public string SchemaFileName
		{
			get
			{
				return schemaFileName;
			}
		}

		public void Init(string TargetXMLFileName, string ValidationSchemaFileName)
		{
			try 
			{
				errorState = false;
				xmlFileName = TargetXMLFileName ;
				schemaFileName = ValidationSchemaFileName ;
				// Opening the files here makes a missing path fail in Init and set the error state
				// before later steps run.
				sr = new StreamReader(xmlFileName) ;
				sch = new StreamReader(schemaFileName) ;
				xmlReader = new StreamReader (xmlFileName);
				// A successful Init leaves FailureMessage null rather than empty.
				failureMessage = null ;
				schReader = new XmlTextReader(sch);
			}
			catch (Exception e)
			{
				errorState = true;
				failureMessage = e.Message;
				CloseStreams();
			}
			return;

		}

		public void AddTargetNamespaces(string targetNamespace)
		{
			if (!errorState)
			{
				try
				{
					// Loads the schema from its path; a load or compile failure becomes the error
					// state.
					scoll.Add(targetNamespace, schemaFileName);
				}
				catch (Exception e)
				{
					errorState = true;
					failureMessage = e.Message;
					CloseStreams();
				}
			}
			return;

		}

		public void Validate()
		{

			if (!errorState)
			{
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.ValidationType = ValidationType.Schema;
                    settings.ValidationEventHandler += new ValidationEventHandler(LocalValidationEventHandler);

                    settings.Schemas.Add(scoll);

                    xreader = XmlReader.Create(xmlReader, settings);

                    // Reset so that only the handler or a parse failure can mark this run invalid.
                    isValid = true;

                    try
                    {
                        // Reading to the end drives validation; with a handler attached, schema
                        // violations call it instead of throwing.
                        while (xreader.Read())
                        {
                        }

                        xreader.Close();
                    }
                    catch (XmlException e)
                    {
                        isValid = false;
                        failureMessage = e.Message;
                        CloseStreams();
                        return;

                    }

                    CloseStreams();
                }
                catch (Exception e)
                {
                    errorState = true;
                    failureMessage = e.Message;
                    CloseStreams();
                }
			}

		}


		/// <summary>
		/// Each close is guarded on its own so that one failing close does not leave the others
		/// open.
		/// </summary>
		private void CloseStreams()
		{

			if (schReader != null)
			{
                try
                {
                    schReader.Close();
                }
				catch {}
			}

			if (sr != null)
			{
                try
                {
                    sr.Close();
                }
				catch {}
			}

			if (sch != null)
			{
                try
                {
                    sch.Close();
                }
				catch {}
			}

			if (xmlReader != null)
			{
                try
                {
                    xmlReader.Close();
                }
				catch {}
			}

			if (xreader != null)
			{
                try
                {
                    xreader.Close();
                }
				catch {}
			}


		}


		private void LocalValidationEventHandler(object sender, ValidationEventArgs args)
		{
			// Each violation overwrites the message, so FailureMessage holds the last one.
			isValid = false;
			failureMessage = args.Message;
		}
	}
}
