/*
 * Implements the BrowserOperations contract as a per-session WCF service that answers lookups
 * against code systems. Most lookups pack their arguments into a one-row PARAMETERS table and read
 * a typed DataSet through CodingSystemsDAL.GetData. They then require ERROR_TABLE to hold exactly
 * one row, turn a nonzero ERROR_CODE into a typed FaultException and copy the result rows into
 * contract objects. Lookups with a timeout run their Helper method through Worker.DoWork, and code
 * expansion hands out byte contexts that expandCodeExpansionContext decodes to continue from an
 * expandable row. TRACE is defined so the TraceEvent calls below are compiled in.
 */
#define TRACE

            using System;
			using System.ServiceModel; 
	        using MinoTia.EVS.CTSVAPI;
            using MinoTia.EVS.CTSVAPI.DTO;
			using MinoTia.EVS.DAL;
            using System.Data;
            using System.Data.SqlClient;
            using System.Diagnostics;
            using System.IO;
            using DTO = MinoTia.EVS.CTSVAPI.DTO;


            namespace MinoTia.EVS.CTSService
            {
                /// <summary>
                /// One instance serves a whole session, and calls within it may run concurrently.
                /// Exception details are not sent to clients, so a client only learns what the
                /// typed FaultException&lt;T&gt; objects built in this class carry, such as
                /// UnexpectedError with a message.
                /// </summary>
                [ServiceBehavior(ValidateMustUnderstand = false, InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple , IncludeExceptionDetailInFaults=false)]  
                public class VocabularyBrowsingImpl : BrowserOperations
                {
                    #region members
					/// <summary>
					/// Static, so one runtime object is shared by every session instance once
					/// VocabularyRuntime has created it.
					/// </summary>
					private static MinoTia.EVS.CTSVAPI.RuntimeOperations _vocabRuntime;
                    /// <summary>
                    /// Receives the Verbose events of normal calls: id 0 when an operation starts
                    /// and id 1 when it returns without error. The trace source is looked up by
                    /// this name in the application's diagnostics configuration.
                    /// </summary>
                    static System.Diagnostics.TraceSource traceOperations = new TraceSource("OperationsTraceSource");
                    /// <summary>
                    /// Receives Error events: id 2 for unexpected exceptions turned into
                    /// UnexpectedError, and id 3 when ERROR_TABLE does not have exactly one row.
                    /// </summary>
                    static System.Diagnostics.TraceSource traceOperationErrors = new TraceSource("OperationsErrorsTraceSource");

					/// <summary>
					/// Creates a VocabularyRuntimeImpl on first access and keeps it in the static
					/// field, so later reads from any instance return the same object. It is
					/// virtual so a subclass can return a different runtime.
					/// </summary>
					protected virtual RuntimeOperations VocabularyRuntime
					{
						get
						{
							if (_vocabRuntime == null)
							{
								_vocabRuntime = new VocabularyRuntimeImpl();
							}
							return _vocabRuntime;
						}
					}

                    #endregion 
					#region BrowserOperations

                    #region CervicesInfo
                   /// <summary>
                   /// Returns the supported algorithm codes from VAPI_CONSTS. The try block exists
                   /// so that tracing or any other failure reaches the client as UnexpectedError
                   /// with the exception message.
                   /// </summary>
                   public  string[] getSupportedMatchAlgorithms() 
                   {
                             try
							 {
								 traceOperations.TraceEvent(TraceEventType.Verbose, 0, "Vocabulary Browser - getSupportedMatchAlgorithms -  called");
								 string[] resut= VAPI_CONSTS.supportedMatchAlgorithms;

								 traceOperations.TraceEvent(TraceEventType.Verbose, 1, "Vocabulary Browser getSupportedMatchAlgorithms - returned with no errors");
								 return resut;
							 }
							 catch (Exception ex)
							 {
								 traceOperationErrors.TraceEvent(TraceEventType.Error, 2, "Vocabulary Browser getSupportedMatchAlgorithms  - unexpected error \n" + ex.Message);
								 throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
							 }
                   }
                   /// <summary>
                   /// Delegates to the shared runtime. A FaultException from it is rethrown
                   /// unchanged, so its typed fault reaches the client. Any other exception is
                   /// traced and wrapped in UnexpectedError. errorFlag lets the finally block log
                   /// success only when no exception left the try.
                   /// </summary>
                   public CodeSystemIdAndVersions[] getSupportedCodeSystems(int timeout, int sizeLimit) 
                   {
					   bool errorFlag=false;
					   try
					   {
						   traceOperations.TraceEvent(TraceEventType.Verbose, 0, "Vocabulary Browser - getSupportedCodeSystems called");
						   return this.VocabularyRuntime.getSupportedCodeSystems(timeout, sizeLimit);
					   }
					   catch (FaultException ex)
					   {
						   errorFlag=true;
						   throw ex;
					   }
					   catch (Exception ex)
					   {
						   errorFlag = true;
						   traceOperationErrors.TraceEvent(TraceEventType.Error, 2, "unexpected error \n" + ex.Message);
						   throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
					   }
					   finally
					   {
						   if (!errorFlag)
							   traceOperations.TraceEvent(TraceEventType.Verbose, 1, "Vocabulary Browser - getSupportedCodeSystems - returned with no errors");
					   }
                   }

                    #endregion

                    #region lookup services
                    /// <summary>
                    /// The helper is named by string and its arguments are passed as an object
                    /// array. That array must list the helper's parameters in the same order and
                    /// with the same types, since the compiler cannot check them. A
                    /// TimeoutException raised out of Worker.DoWork is reported as TimeoutError.
                    /// </summary>
                    public ConceptId[] lookupConceptCodesByDesignation(string codeSystem_id, string matchText, string matchAlgorithm_code, string language_code, bool activeConceptsOnly, int timeout, int sizeLimit) 
                    {
                        try
                        {
                            return (ConceptId[])Worker.DoWork(timeout, this, typeof(VocabularyBrowsingImpl),  "lookupConceptCodesByDesignationHelper",new object [] {codeSystem_id, matchText, matchAlgorithm_code, language_code, activeConceptsOnly, timeout, sizeLimit});                    
                        }
                        catch (TimeoutException )
                        {
                            throw new FaultException<TimeoutError>(new TimeoutError());
                        }
                    }
                    /// <summary>
                    /// Finds concept codes whose designation matches matchText in one code system
                    /// and returns them as ConceptIds carrying the requested codeSystem_id. A
                    /// FaultException raised inside the method passes through unchanged. Every
                    /// other exception is traced and becomes UnexpectedError with its message.
                    /// </summary>
                    public ConceptId[] lookupConceptCodesByDesignationHelper(string codeSystem_id, string matchText, string matchAlgorithm_code, string language_code, bool activeConceptsOnly, int timeout, int sizeLimit) 
                    {
                        bool errorFlag = false;
                        try
                        {
                            traceOperations.TraceEvent(TraceEventType.Verbose, 0, "lookupConceptCodesByDesignation called: codeSystem: " + codeSystem_id + " matchText: " + matchText + " matchAlgorithm_code " + matchAlgorithm_code + " language_code " + language_code + " activeConceptsOnly: " + activeConceptsOnly + " timeout: " + timeout + " sizeLimit: " + sizeLimit);
                            // The typed parameter set gets exactly one PARAMETERS row, and the DAL
                            // reads it to run the query. sizeLimit is passed down with the other
                            // arguments.
                            ConceptsByDesignationPar Parameters = new ConceptsByDesignationPar();
                            Parameters.PARAMETERS.AddPARAMETERSRow(codeSystem_id, matchText, matchAlgorithm_code, language_code, activeConceptsOnly, sizeLimit);
                            DTO.ConceptsByDesignation result = null;
                            try
                            { result = CodingSystemsDAL.GetData<DTO.ConceptsByDesignation, ConceptsByDesignationPar>(Parameters, timeout); }
                            catch (SqlException ex)
                            {
                                // A SqlException with Class 11 and Number -2 is read as a
                                // command timeout and reported as TimeoutError. Any other
                                // SqlException is rethrown, and the outer catch turns it into
                                // UnexpectedError.
                                if (ex.Class == 11 && ex.Number == -2)
                                    throw new FaultException<TimeoutError>(new TimeoutError());
                                else
                                    throw ex;
                            }
                            catch (Exception)
                            {
                                // Any non-SQL failure while filling the result is replaced by this
                                // message. The outer catch then reports it as
                                // UnexpectedError("failed to fill data"). The TimeoutError fault
                                // thrown in the SqlException branch is not caught by this sibling
                                // clause and leaves the method as a fault.
                                throw new Exception("failed to fill data");
                            }
                            // The query must report exactly one status row. With zero or several
                            // rows, this plain exception is turned by the outer catch into
                            // UnexpectedError carrying the row count.
                            if (result.ERROR_TABLE.Count != 1)
                            {
                                throw new Exception("erorr_table has unexpected rows , expected 1 obtained " + result.ERROR_TABLE.Count);
                            }



                            // 0 means success and falls through to building the result. Codes 2,
                            // 3, 8 and 11 become the fault that names the offending argument. Code
                            // 12 forwards the DETAIL text as UnexpectedError, and any other code
                            // becomes UnexpectedError("unexpected error code") through the outer
                            // catch.
                            switch (result.ERROR_TABLE[0].ERROR_CODE)
                            {
                                case 0:
                                   break;
                                case 2:
                                    UnknownCodeSystem UCSResult = new UnknownCodeSystem();
                                    UCSResult.CodeSystem_id = codeSystem_id;
                                    throw new FaultException<UnknownCodeSystem>(UCSResult);
                                case 3:
                                    UnknownLanguageCode UDCResult = new UnknownLanguageCode();
                                    UDCResult.Language_code = language_code;
                                    throw new FaultException<UnknownLanguageCode>(UDCResult);
                                case 8:
                                    UnknownMatchAlgorithm MAResult = new UnknownMatchAlgorithm();
                                    MAResult.MatchAlgorithm_code = matchAlgorithm_code;
                                    throw new FaultException<UnknownMatchAlgorithm>(MAResult);
                                case 11:
                                    BadlyFormedMatchText Bad = new BadlyFormedMatchText(matchText);
                                    throw new FaultException<BadlyFormedMatchText>(Bad);
                                case 12:
                                    throw new FaultException<UnexpectedError>(new UnexpectedError(result.ERROR_TABLE[0].DETAIL));
                                default:
                                    throw new Exception("unexpected error code");
                            }

                            // The array is sized to the CONCEPTS_BY_DESIGNATION row count, so an
                            // empty match yields an empty array rather than null.
                            ConceptId[] cids = new ConceptId[result.CONCEPTS_BY_DESIGNATION.Count];
                            int i = 0;
                            foreach (DTO.ConceptsByDesignation.CONCEPTS_BY_DESIGNATIONRow row in result.CONCEPTS_BY_DESIGNATION)
                            {
                                ConceptId cid = new ConceptId();
                                cid.CodeSystem_id = codeSystem_id;
                                cid.Concept_code = row.CONCEPT_CODE;
                                cids[i++] = cid;
                            }
                            return cids;
                        }
                        catch (FaultException ex)
                        {
                            errorFlag = true;
                            throw ex;
                        }
                        catch (Exception ex)
                        {
                            errorFlag = true;
                            traceOperationErrors.TraceEvent(TraceEventType.Error, 2, "unexpected error \n" + ex.Message);
                            throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
                        }
                        finally
                        {
                            // Logs the success event only when neither catch ran.
                            if (!errorFlag)
                                traceOperations.TraceEvent(TraceEventType.Verbose, 1, "Vocabulary Browser - getConceptCodesByProperty - returned with no errors");
                        }
                    }

                    /// <summary>
                    /// Runs the property lookup helper under the timeout. The object array must
                    /// keep the helper's parameter order, including properties before mimeTypes.
                    /// </summary>
                    public ConceptId[] lookupConceptCodesByProperty(string codeSystem_id, string matchText, string matchAlgorithm_code, string language_code, bool activeConceptsOnly, string[] properties, string[] mimeTypes, int timeout, int sizeLimit) 
                    {
                        try
                        {
                            return (ConceptId[])Worker.DoWork(timeout, this, typeof(VocabularyBrowsingImpl), "lookupConceptCodesByPropertyHelper", new object[] { codeSystem_id, matchText, matchAlgorithm_code, language_code , activeConceptsOnly , properties , mimeTypes, timeout, sizeLimit } );
                        }
                        catch (TimeoutException )
                        {
                            throw new FaultException<TimeoutError>(new TimeoutError());
                        }
                    }


					/// <summary>
					/// Finds concept codes in one code system whose properties match matchText. The
					/// property and mime type lists are flattened to strings with
					/// Utils.Utils.stringArrayToString before they go into the PARAMETERS row.
					/// Error codes are mapped as in the designation lookup, plus codes 9 and 10 for
					/// unknown properties and mime types.
					/// </summary>
					public ConceptId[] lookupConceptCodesByPropertyHelper(string codeSystem_id, string matchText, string matchAlgorithm_code, string language_code, bool activeConceptsOnly, string[] properties, string[] mimeTypes, int timeout, int sizeLimit)     
                    {
						bool errorFlag = false;
						try
						{
							// A flattened string goes into the parameter row instead of the arrays
							// themselves.
							string properyString = Utils.Utils.stringArrayToString(properties);
							string mimeTypesString = Utils.Utils.stringArrayToString(mimeTypes);
                            
							traceOperations.TraceEvent(TraceEventType.Verbose, 1, "lookupConceptCodesByProperty called - codeSystem_id: " + codeSystem_id +
								" matchText: " + matchText + " matchAlgorithm_code " + matchAlgorithm_code + " language_code: " + language_code + 
                                " activeConceptOnly: " + activeConceptsOnly +
								" properties:  mimeTypes: "  +  Utils.Utils.stringArrayToString(mimeTypes) + " timeout: " + timeout + " sizeLimit: " + sizeLimit);
							ConceptsByPropertyPar Parameters = new ConceptsByPropertyPar();
							Parameters.PARAMETERS.AddPARAMETERSRow(codeSystem_id, matchText, matchAlgorithm_code, language_code, activeConceptsOnly, properyString, mimeTypesString, sizeLimit);
                            DTO.ConceptsByProperty result = null;
							try
							{ result = CodingSystemsDAL.GetData<DTO.ConceptsByProperty, ConceptsByPropertyPar>(Parameters, timeout); }
                            catch (SqlException ex)
                            {
                                // Same timeout test as the designation lookup: a SqlException with
                                // Class 11 and Number -2 becomes TimeoutError, and any other
                                // SqlException is rethrown to the outer catch.
                                if (ex.Class == 11 && ex.Number == -2)
                                    throw new FaultException<TimeoutError>(new TimeoutError());
                                else
                                    throw ex;    
                            }
                            catch (Exception)
							{
                                throw new Exception("failed to fill data");
							}

							// Unlike the designation lookup, a wrong row count is traced with id 3
							// and thrown directly as a fault, so the outer catch rethrows it
							// without a second trace.
							if(result.ERROR_TABLE.Count!=1)
							{
								traceOperationErrors.TraceEvent(TraceEventType.Error, 3, "erorr_table has unexpected rows , expected 1 obtained " + result.ERROR_TABLE.Count);
								throw new FaultException<UnexpectedError>(new UnexpectedError("erorr_table has unexpected rows"));
							}
                            
							switch (result.ERROR_TABLE[0].ERROR_CODE)
							{
								case 0:
									break;
								case 2:
									UnknownCodeSystem UCSResult = new UnknownCodeSystem();
									UCSResult.CodeSystem_id = codeSystem_id;
									throw new FaultException<UnknownCodeSystem>(UCSResult);
								case 3:
									UnknownLanguageCode UDCResult = new UnknownLanguageCode();
									UDCResult.Language_code =language_code;
									throw new FaultException<UnknownLanguageCode>(UDCResult);
								case 8: // the algorithm passed is not supported
									UnknownMatchAlgorithm MAResult = new UnknownMatchAlgorithm();
									MAResult.MatchAlgorithm_code = matchAlgorithm_code;
									throw new FaultException<UnknownMatchAlgorithm>(MAResult);
								// ERROR_INFO is used as a direct index into properties, for
								// example 0 names properties[0]. If that index is out of range or
								// properties is null, the outer catch reports UnexpectedError
								// instead of UnknownPropertyCode.
								case 9:
									UnknownPropertyCode propertyResult = new UnknownPropertyCode();
									propertyResult.Property_code = properties[result.ERROR_TABLE[0].ERROR_INFO];
									throw new FaultException<UnknownPropertyCode>(propertyResult);
                                // An unknown mime type is reported with UnknownPropertyCode, and
                                // its Property_code holds mimeTypes[ERROR_INFO].
                                case 10:
                                    UnknownPropertyCode mimeTypeResult = new UnknownPropertyCode();
                                    mimeTypeResult.Property_code = mimeTypes[result.ERROR_TABLE[0].ERROR_INFO];
                                    throw new FaultException<UnknownPropertyCode>(mimeTypeResult);
                                case 11:
                                    BadlyFormedMatchText Bad = new BadlyFormedMatchText(matchText);
                                    throw new FaultException<BadlyFormedMatchText>(Bad);
                                case 12:
                                    throw new FaultException<UnexpectedError>(new UnexpectedError(result.ERROR_TABLE[0].DETAIL));
                                default:
									throw new Exception("unexpected error code");
							}

							// One ConceptId per CONCEPTS row, each stamped with the requested
							// codeSystem_id instead of a value read from the row.
							ConceptId[] cids = new ConceptId[result.CONCEPTS.Count];
							 int i = 0;
							foreach(DTO.ConceptsByProperty.CONCEPTSRow row in result.CONCEPTS)
							{
								ConceptId cid= new ConceptId();
								cid.CodeSystem_id= codeSystem_id;
								cid.Concept_code= row.CONCEPT_CODE;
								cids[i++]=cid;
							}
							return cids;
						}
						catch (FaultException ex)
						{
							errorFlag=true;
							throw ex;
						}
						catch (Exception ex)
						{
							errorFlag=true;
							traceOperationErrors.TraceEvent(TraceEventType.Error, 2, "unexpected error \n" + ex.Message);
							throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
						}
						finally
						{
							if (!errorFlag)
								traceOperations.TraceEvent(TraceEventType.Verbose, 1, "Vocabulary Browser - getConceptCodesByProperty - returned with no errors");
						} 
                    }

                    /// <summary>
                    /// Builds the full description of one concept: its version and status from
                    /// CONCEPT_INFO, its designations, every property, and its relationships split
                    /// by direction. It calls GetData without a timeout argument and without
                    /// Worker.DoWork, so no TimeoutError mapping applies here. Any other exception
                    /// is traced and becomes UnexpectedError.
                    /// </summary>
                    public CompleteCodedConceptDescription lookupCompleteCodedConcept(ConceptId concept_id) 
                    {
						bool errorFlag=false;
						try
						{
							traceOperations.TraceEvent(TraceEventType.Verbose, 0, "lookupCompleteCodedConcept called: codeSystem: " + concept_id.CodeSystem_id + "\n\t conceptCode : " + concept_id.Concept_code);
							ConceptDescriptionPar Parameters = new ConceptDescriptionPar();
							Parameters.PARAMETERS.AddPARAMETERSRow(concept_id.CodeSystem_id, concept_id.Concept_code);
							// A null concept_id fails at the trace call above, before this line,
							// with a NullReferenceException that the outer catch reports as
							// UnexpectedError.
							DTO.ConceptDescription result = CodingSystemsDAL.GetData<DTO.ConceptDescription, ConceptDescriptionPar>(Parameters);

							if(result.ERROR_TABLE.Count!=1)
							{
								traceOperationErrors.TraceEvent(TraceEventType.Error, 3, "erorr_table has unexpected rows , expected 1 obtained " + result.ERROR_TABLE.Count);
								throw new FaultException<UnexpectedError>(new UnexpectedError("unexpected error_table rows number"));
							}

							// Only codes 2 (unknown code system) and 4 (unknown concept) get their
							// own faults here. Every other nonzero code becomes UnexpectedError
							// with the code appended.
							switch (result.ERROR_TABLE[0].ERROR_CODE)
							{
								case 0:
									break;
								case 2:
									UnknownCodeSystem UCSResult = new UnknownCodeSystem();
									UCSResult.CodeSystem_id = concept_id.CodeSystem_id;
									throw new FaultException<UnknownCodeSystem>(UCSResult);
								case 4:
									UnknownConceptCode UCCResult = new UnknownConceptCode();
									UCCResult.Concept_code = concept_id.Concept_code;
									throw new FaultException<UnknownConceptCode>(UCCResult);
								default : 
									throw new FaultException<UnexpectedError>(new UnexpectedError("unexpected error code" + result.ERROR_TABLE[0].ERROR_CODE));
							}

							CompleteCodedConceptDescription t= new CompleteCodedConceptDescription();
							try 
							{
								// If CONCEPT_INFO has no row or the value can't be read, the empty
								// catch leaves CodeSystem_version unset and the description is
								// still returned.
								t.CodeSystem_version=result.CONCEPT_INFO[0].CODE_SYSTEM_VERSION;
							}
							catch{}
                            t.Concept_id = concept_id;
							try
							{
								// Same rule for the status: a failed read leaves
								// ConceptStatus_code at its default.
								t.ConceptStatus_code= result.CONCEPT_INFO[0].CONCEPT_STATUS_CODE;
							}
							catch {}
							
							//set designations
							DataView dv = new DataView(result.PROPERTIES, "PROPERTY_CODE='" + VAPI_CONSTS.designationCode + "'", null, DataViewRowState.CurrentRows);
							// The view keeps only the PROPERTIES rows whose PROPERTY_CODE equals
							// VAPI_CONSTS.designationCode. DesignatedBy is set only when such rows
							// exist, otherwise it stays null.
							if (dv.Count > 0)
							{// set the designation 
								ListOfConceptDesignation list = new ListOfConceptDesignation();
								foreach (DataRowView drv in dv)
								{
									DTO.ConceptDescription.PROPERTIESRow dta = (DTO.ConceptDescription.PROPERTIESRow)drv.Row;
									ConceptDesignation designation = new ConceptDesignation();
									// Each column is read in its own try, so one unreadable column
									// leaves that field unset without dropping the designation.
									try
									{ designation.Designation = dta.PROPERTY_VALUE; }
									catch { }
									try
									{ designation.Language_code = dta.LANGUAGE_CODE; }
									catch { }
									try
									{ designation.PreferredForLanguage = dta.IS_PREFERRED; }
									catch { }
									list.Add(designation);
								}
								t.DesignatedBy = list;
							}
							dv = null;
							
							//set properyies
							if (result.PROPERTIES.Count > 0)
							{
								ListOfConceptProperty list = new ListOfConceptProperty();
								// Takes every PROPERTIES row with no filter, so designation rows
								// also appear here as plain properties. HasProperties stays null
								// when the table is empty.
								foreach (DTO.ConceptDescription.PROPERTIESRow dta in result.PROPERTIES)
								{
									ConceptProperty property = new ConceptProperty();
									try
									{ property.Language_code = dta.LANGUAGE_CODE; }
									catch { }
									try
									{ property.MimeType_code = dta.MIME_TYPE_CODE; }
									catch { }
									try 
									{ property.Property_code = dta.PROPERTY_CODE; }
									catch { }
									try
									{ property.PropertyValue = dta.PROPERTY_VALUE; }
									catch { }
									list.Add(property);
								}
								t.HasProperties= list;
							}



							// IS_SOURCE=1 rows fill SourceFor and IS_SOURCE=0 rows fill TargetOf.
							// getRelations returns an empty list, not null, for a direction with
							// no rows.
							t.SourceFor = getRelations(result.ASSOCIATION, "IS_SOURCE=1");
							t.TargetOf = getRelations(result.ASSOCIATION, "IS_SOURCE=0");

							return t;

						}
						catch (FaultException ex)
						{
							errorFlag=true;
							throw ex;
						}
						catch (Exception ex)
						{
							errorFlag=true;
							traceOperationErrors.TraceEvent(TraceEventType.Error, 2, "unexpected error \n" + ex.Message);
							throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
						}
						finally
						{
							if (!errorFlag)
								traceOperations.TraceEvent(TraceEventType.Verbose, 1, "Vocabulary Browser - getConceptCodesByProperty - returned with no errors");
						}
                    }
#endregion
                    #region  descriptive
                    /// <summary>
                    /// Returns a concept's designations by asking GetProperties for the single
                    /// designation property code, with no mime type filter. Faults from
                    /// GetProperties pass through. Row columns are read without guards, so an
                    /// unreadable one becomes UnexpectedError. No success event is traced here,
                    /// although GetProperties traces its own.
                    /// </summary>
                    public ConceptDesignation[] lookupDesignations(ConceptId concept_id, string matchText, string matchAlgorithm_code, string language_code) 
                    {
                        try 
                        {
                            DTO.ConceptProperties data = GetProperties(concept_id, new string[] {VAPI_CONSTS.designationCode} , matchText, matchAlgorithm_code, language_code, null); 

                            ConceptDesignation[] designations= new ConceptDesignation[data.PROPERTIES.Count];
                            int i=0; 
                            foreach( DTO.ConceptProperties.PROPERTIESRow  row in data.PROPERTIES)
                            {
                                ConceptDesignation d= new ConceptDesignation();
                                d.Designation= row.PROPERTY_VALUE;
                                d.Language_code= row.LANGUAGE_CODE;
                                d.PreferredForLanguage= row.IS_PREFERRED;
                                designations[i++]=d;
                            }
                            return designations;
                        }
                        catch (FaultException ex)
                        {
                            throw ex;
                        }
                        catch (Exception ex)
                        {
                            traceOperationErrors.TraceEvent(TraceEventType.Error, 2, ex.Message);
                            throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
                        }
                    }


                    /// <summary>
                    /// Returns the requested properties of one concept, one ConceptProperty per row
                    /// that GetProperties returns. The typed faults for unknown code system,
                    /// concept, language, algorithm, property or mime type all come from
                    /// GetProperties.
                    /// </summary>
                    public ConceptProperty[] lookupProperties(ConceptId concept_id, string[] properties, string matchText, string matchAlgorithm_code, string language_code, string[] mimeTypes) 
                    {
						bool errorFlag=false;
						try
						{
							DTO.ConceptProperties data = GetProperties(concept_id, properties, matchText, matchAlgorithm_code, language_code, mimeTypes);
							ConceptProperty[] result = new ConceptProperty[data.PROPERTIES.Count];
							int i = 0;
							foreach (DTO.ConceptProperties.PROPERTIESRow row in data.PROPERTIES)
							{
								ConceptProperty p = new ConceptProperty();
								p.Language_code = row.LANGUAGE_CODE;
								p.MimeType_code = row.MIME_TYPE_CODE;
								p.Property_code = row.PROPERTY_CODE;
								p.PropertyValue = row.PROPERTY_VALUE;
							   
								result[i++] = p;
							}
							return result;
						}
						catch (FaultException ex)
						{
							errorFlag=true;
							throw ex;
						}
						catch (Exception ex)
						{
							errorFlag=true;
							traceOperationErrors.TraceEvent(TraceEventType.Error, 2, "unexpected error \n" + ex.Message);
							throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
						}
						finally
						{
							if	(!errorFlag)
								traceOperations.TraceEvent(TraceEventType.Verbose, 1, "Vocabulary Browser - lookupConceptPropeties - returned with no errors");
						}
                    }
                    #endregion

                    #region methods
                    /// <summary>
                    /// Starts an expansion at level 0 with no multi-attribute key. The last two
                    /// array entries fill the helper's startLevel and multiAttributesKey
                    /// parameters.
                    /// </summary>
                    public RelatedCode[] lookupCodeExpansion(ConceptId concept_id, string relationship_code, bool source_to_target, bool directRelationsOnly, string designationLanguage_Code, int timeout, int sizeLimit)
                    {
                        try 
                        {
                            return (RelatedCode[])Worker.DoWork(timeout, this, typeof(VocabularyBrowsingImpl), "lookupCodeExpansionHelper", new object[] { concept_id, relationship_code, source_to_target , directRelationsOnly, designationLanguage_Code, timeout, sizeLimit ,0, null});                    
                        }
                        catch (TimeoutException )
                        {
                            throw new FaultException<TimeoutError>(new TimeoutError());
                        }
                    }

                  
                  /// <summary>
                  /// Lists the codes related to a concept through relationship_code, up to one
                  /// level when directRelationsOnly is true or up to VAPI_CONSTS.MAX_LEVEL
                  /// otherwise. Each expandable row carries a serialized context that
                  /// expandCodeExpansionContext turns back into a call of this method. startLevel
                  /// offsets path lengths and context levels when continuing from such a context.
                  /// Note that the method may write to the caller's concept_id.Concept_code.
                  /// </summary>
                  public RelatedCode[] lookupCodeExpansionHelper(ConceptId concept_id, string relationship_code, bool source_to_target, bool directRelationsOnly, string designationLanguage_Code, int timeout, int sizeLimit,int startLevel, string multiAttributesKey)
                    {
						bool errorFlag=false;
						try
						{
							// The null-conditional operators are needed because concept_id is only
							// checked for null further down.
							traceOperations.TraceEvent(TraceEventType.Verbose, 0, "lookupConceptCode expansion: codeSystem: " + concept_id?.CodeSystem_id+ "\n\t conceptCode : " + concept_id?.Concept_code);

							// A missing relationship is rejected before any data access.
							if ((relationship_code == null) || (relationship_code == ""))
							{
								UnknownRelationshipCode url = new UnknownRelationshipCode();
								url.Relationship_code = relationship_code;
								throw new FaultException<UnknownRelationshipCode>(url);

							}

							// A null concept_id or code system id is raised as UnknownCodeSystem.
							if ((concept_id == null) || (concept_id.CodeSystem_id == null))
							{
								UnknownCodeSystem UCSResult = new UnknownCodeSystem();
								UCSResult.CodeSystem_id = concept_id?.CodeSystem_id;
								throw new FaultException<UnknownCodeSystem>(UCSResult);
							}


							// After this line Concept_code is never null, so the check below only
							// has to match the empty string.
							if (concept_id.Concept_code == null) concept_id.Concept_code = "";
							// "@" is reserved to mean no concept, so a caller may not pass it
							// explicitly.
							if ("@".Equals(concept_id.Concept_code))
							{
								UnknownConceptCode r = new UnknownConceptCode();
								r.Concept_code = concept_id.Concept_code;
								throw new FaultException<UnknownConceptCode>(r);
							}

							// For a source-to-target expansion with no concept code, "@" is sent
							// instead. If the query answers code 4 for it, an empty array is
							// returned rather than a fault. For example, Concept_code "" with
							// source_to_target true becomes "@".
							if (source_to_target && ((concept_id.Concept_code == null) || (concept_id.Concept_code == "")))
								concept_id.Concept_code = "@";
							ConceptExpansionPar Parameters = new ConceptExpansionPar();
							// Depth is 1 for direct relations only and VAPI_CONSTS.MAX_LEVEL
							// otherwise.
							Parameters.PARAMETERS.AddPARAMETERSRow(concept_id.CodeSystem_id, concept_id.Concept_code, relationship_code, source_to_target, directRelationsOnly ? 1 : VAPI_CONSTS.MAX_LEVEL, designationLanguage_Code, sizeLimit, multiAttributesKey, true, true, null, null,false);
							DTO.ConceptExpansion result = null;
							try
							{ result = CodingSystemsDAL.GetData<DTO.ConceptExpansion, ConceptExpansionPar>(Parameters, timeout); }
							catch (SqlException ex)
							{
								if (ex.Class == 11 && ex.Number == -2)
									throw new FaultException<TimeoutError>(new TimeoutError());
								else
									throw ex;
							}
							catch (Exception)
							{
								// Non-SQL failures here become UnexpectedError with no message,
								// unlike the lookups that use "failed to fill data".
								throw new FaultException<UnexpectedError>(new UnexpectedError());
							}

							if (result.ERROR_TABLE.Count != 1)
							{
								traceOperationErrors.TraceEvent(TraceEventType.Error, 3, "erorr_table has unexpected rows , expected 1 obtained " + result.ERROR_TABLE.Count);
								throw new FaultException<UnexpectedError>(new UnexpectedError("unexpected error_table rows number"));
							}

							switch (result.ERROR_TABLE[0].ERROR_CODE)
							{
								case 0:
									break;
								case 2:
									UnknownCodeSystem UCSResult = new UnknownCodeSystem();
									UCSResult.CodeSystem_id = concept_id.CodeSystem_id;
									throw new FaultException<UnknownCodeSystem>(UCSResult);
								case 4:
									// the only case in which we allow a null value  for the concept - it is used to return the roots - value 0 for the level col
									if (concept_id.Concept_code == "@")
									{
										return new RelatedCode[0];
									}
									UnknownConceptCode UCCResult = new UnknownConceptCode();
									UCCResult.Concept_code = concept_id.Concept_code;
									throw new FaultException<UnknownConceptCode>(UCCResult);

								 
								case 3:
									UnknownLanguageCode UDCResult = new UnknownLanguageCode();
									UDCResult.Language_code = designationLanguage_Code;
									throw new FaultException<UnknownLanguageCode>(UDCResult);
									
								case 7:
									UnknownRelationshipCode urelResult = new UnknownRelationshipCode();
									urelResult.Relationship_code = relationship_code;
									throw new FaultException<UnknownRelationshipCode>(urelResult);

								default:
									throw new FaultException<UnexpectedError>(new UnexpectedError("unexpected error code" + result.ERROR_TABLE[0].ERROR_CODE));
							}
							// isFirst is 1 only when continuing a full-depth expansion from a
							// context (startLevel not 0). In that case LEVEL 0 rows are kept.
							// Otherwise they are skipped.
							int i = 0;
							int isFirst = 0;
							if (!directRelationsOnly && (startLevel != 0))
								isFirst = 1;

							// The length is Count minus 1 when LEVEL 0 rows are skipped, so it
							// expects exactly one LEVEL 0 row then. Example: a fresh call
							// returning 6 rows yields 5 entries, and a continuation with
							// startLevel 2 returning 6 rows yields 6.
							RelatedCode[] RC = new RelatedCode[result.ASSOCIATION.Count - (1- isFirst)];
							foreach (DTO.ConceptExpansion.ASSOCIATIONRow row in result.ASSOCIATION)
							{
								if ((isFirst == 0) && (row.LEVEL == 0)){
									continue;
								}
								RelatedCode t = new RelatedCode();
								t.CanExpand = row.IS_EXPANDABLE;
								if (t.CanExpand)
								{
									string code;
									int level;
									// When NODE is null the row's own code and LEVEL seed the next
									// expansion, otherwise NODE and NODE_LEVEL do. The stored
									// level is level + startLevel + isFirst. For example, a fresh
									// call with a LEVEL 1 row and no NODE stores 1.
									if (row.IsNODENull())
									{
										code = row.CONCEPT_CODE ;
										level=row.LEVEL;
									}
									else
									{
										code = row.NODE;
										level = row.NODE_LEVEL;
									}
									string key = row.IsCONTEXT_MULTIATTRIBUTESKEYNull() ? null : row.CONTEXT_MULTIATTRIBUTESKEY;
									t.ExpansionContext = SerializeContext(concept_id.CodeSystem_id, code, directRelationsOnly, source_to_target, level + startLevel + isFirst, relationship_code, designationLanguage_Code, key);
								}

								t.Concept_code  = row.CONCEPT_CODE;
								// Only the first designation child row is used, and the
								// designation is "" when there is none or its VALUE is null.
								DTO.ConceptExpansion.DESIGNATIONRow[] d = row.GetChildRows("ASSOCIATION_DESIGNATION") as DTO.ConceptExpansion.DESIGNATIONRow[];
								if (d != null && d.Length > 0 && !d[0].IsVALUENull())
									t.Designation = d[0].VALUE;
								else
									t.Designation = "";
								// The path length counts from the concept the first call started
								// at. For example, LEVEL 2 during a continuation with startLevel 3
								// gives 5.
								t.PathLength = (short)(row.LEVEL + startLevel) ;
								DTO.ConceptExpansion.QUALIFIERRow[] q = row.GetChildRows("ASSOCIATION_QUALIFIER") as DTO.ConceptExpansion.QUALIFIERRow[];
								// RelationQualifiers stays null when the row has no qualifier
								// children, and null QUALIFIER values are left out of the list.
								if ((q != null) && (q.Length > 0))
								{
									ListOfString list = new ListOfString();
									foreach(DTO.ConceptExpansion.QUALIFIERRow qr in q)
									{
										if (!qr.IsQUALIFIERNull())
										list.Add(qr.QUALIFIER);
									}
									t.RelationQualifiers = list;
								}

								RC[i++] = t;
							}
							return RC;
						}
						catch (FaultException ex)
						{
							errorFlag=true;
							throw ex;
						}
						catch (Exception ex)
						{
							errorFlag = true;
							traceOperationErrors.TraceEvent(TraceEventType.Error, 2, "unexpected error \n" + ex.Message);
							throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
						}
						finally
						{
							if (!errorFlag)
								traceOperations.TraceEvent(TraceEventType.Verbose, 1, "Vocabulary Browser - getConceptCodesByProperty - returned with no errors");
						} 
                    }

					/// <summary>
					/// Continues an expansion from a context built by SerializeContext. A null,
					/// empty or unreadable context, such as one that ends too soon, becomes
					/// InvalidExpansionContext. The helper is called directly with 0 for timeout
					/// and sizeLimit, outside Worker.DoWork, and with the start level and key saved
					/// in the context.
					/// </summary>
					public RelatedCode[] expandCodeExpansionContext(byte[] in0)
					{
						if (in0 == null || in0.Length==0)
						{
							throw new FaultException<InvalidExpansionContext>(new InvalidExpansionContext());
						}
						Context c;
						try
						{
							c = DeserializeContext(in0);
						}
						catch
						{
							throw new FaultException<InvalidExpansionContext>(new InvalidExpansionContext());
						}
						ConceptId cid=new ConceptId();
						cid.CodeSystem_id=c.code_system_id;
						cid.Concept_code= c.concept_code;
						return lookupCodeExpansionHelper(cid, c.relationship, c.source_to_target, c.direct_relations_only, c.designationLangugeCode, 0, 0, c.start_level, c.multiAttributesKey);
					}
                    #endregion

                    #region core
                   /// <summary>
                   /// The service name, version and description come straight from VAPI_CONSTS,
                   /// with no tracing or fault wrapping.
                   /// </summary>
                   public string getServiceName() 
                    {
                        return VAPI_CONSTS.BROWSER_SERVICE_NAME;
                    }

                    public string getServiceVersion()  
                    {
                        return VAPI_CONSTS.CURRENT_VERSION;
                    }

                    public string getServiceDescription()  
                    {
                        return VAPI_CONSTS.BROWSER_DESCRIPTION;
                    }

					/// <summary>
					/// Version information comes from the shared runtime, and any exception from it
					/// reaches WCF unwrapped.
					/// </summary>
					public CTSVersionId getCTSVersion()
					{
						return this.VocabularyRuntime.getCTSVersion();
					}

					#endregion
					#endregion


                    #region helpers
                    /// <summary>
                    /// Shared by lookupDesignations and lookupProperties. It flattens the property
                    /// and mime type arrays to strings, reads a ConceptProperties set and maps its
                    /// single status row to faults. It returns the whole typed DataSet, so callers
                    /// read its PROPERTIES table. Any failure of GetData becomes UnexpectedError
                    /// with no message and no timeout mapping.
                    /// </summary>
                    private DTO.ConceptProperties  GetProperties(ConceptId concept_id, string[] properties, string matchText, string matchAlgorithm_code, string language_code, string[] mimeTypes)
                    {
						bool errorFlag=false;
						try
						{
							string StringProps = Utils.Utils.stringArrayToString(properties);
							string StringMimeTypes = Utils.Utils.stringArrayToString(mimeTypes);
							traceOperations.TraceEvent(TraceEventType.Verbose, 0, "getConceptProperties called: codeSystem: " + concept_id.CodeSystem_id +
								"\n\t conceptCode : " + concept_id.Concept_code + "\n\t matchText: " + matchText + "\n\t matchAlgorithm_code " + matchAlgorithm_code +
								"\n\t language_code " + language_code + "\n\t properties:" + StringProps + "\n\t mimeTypes :" + StringMimeTypes);
							ConceptPropertiesPar Parameters = new ConceptPropertiesPar();
							Parameters.PARAMETERS.AddPARAMETERSRow(concept_id.CodeSystem_id, concept_id.Concept_code, StringProps, matchText, matchAlgorithm_code, language_code, StringMimeTypes);
							DTO.ConceptProperties result;
							try
							{ result = CodingSystemsDAL.GetData<DTO.ConceptProperties, ConceptPropertiesPar>(Parameters); }
							catch
							{
								throw new FaultException<UnexpectedError>(new UnexpectedError());
							}
							if (result.ERROR_TABLE.Count != 1)
							{
								traceOperationErrors.TraceEvent(TraceEventType.Error, 3, "erorr_table has unexpected rows , expected 1 obtained " + result.ERROR_TABLE.Count);
								throw new FaultException<UnexpectedError>(new UnexpectedError("unexpected error_table rows number"));
							}

							switch (result.ERROR_TABLE[0].ERROR_CODE)
							{
								case 0:
									break;
								case 2:
									UnknownCodeSystem UCSResult = new UnknownCodeSystem();
									UCSResult.CodeSystem_id = concept_id.CodeSystem_id;
									throw new FaultException<UnknownCodeSystem>(UCSResult);
								case 4:
									UnknownConceptCode UCCResult = new UnknownConceptCode();
									UCCResult.Concept_code = concept_id.Concept_code;
									throw new FaultException<UnknownConceptCode>(UCCResult);
								case 3:
									UnknownLanguageCode UDCResult = new UnknownLanguageCode();
									UDCResult.Language_code = language_code;
									throw new FaultException<UnknownLanguageCode>(UDCResult);
								case 8: // the algorithm passed is not supported
									UnknownMatchAlgorithm MAResult = new UnknownMatchAlgorithm();
									MAResult.MatchAlgorithm_code = matchAlgorithm_code;
									throw new FaultException<UnknownMatchAlgorithm>(MAResult);
								// Here ERROR_INFO counts from 1, so 1 names properties[0]. If that
								// read fails, the empty catch leaves Property_code unset and
								// UnknownPropertyCode is still thrown.
								case 9:
									UnknownPropertyCode propertyResult = new UnknownPropertyCode();
									try
									{propertyResult.Property_code = properties[result.ERROR_TABLE[0].ERROR_INFO-1];}
									catch{}
									throw new FaultException<UnknownPropertyCode>(propertyResult);
								// mimeTypes[ERROR_INFO] is read without a guard. If that read
								// throws, the outer catch reports UnexpectedError instead of
								// UnknownPropertyCode.
								case 10:
									UnknownPropertyCode mimeTypeResult = new UnknownPropertyCode();
									mimeTypeResult.Property_code = mimeTypes[result.ERROR_TABLE[0].ERROR_INFO];
									throw new FaultException<UnknownPropertyCode>(mimeTypeResult);
								default:
									throw new FaultException<UnexpectedError>(new UnexpectedError("unexpected error code" + result.ERROR_TABLE[0].ERROR_CODE));

							}
							return result;
						}
						catch (FaultException ex)
						{
							errorFlag=true;
							throw ex;
						}
						catch (Exception ex)
						{
							errorFlag=true;
							traceOperationErrors.TraceEvent(TraceEventType.Error, 2, "unexpected error \n" + ex.Message);
							throw new FaultException<UnexpectedError>(new UnexpectedError(ex.Message));
						}
						finally
						{
							if (!errorFlag)
								traceOperations.TraceEvent(TraceEventType.Verbose, 1, "Vocabulary Browser - getConceptCodesByProperty - returned with no errors");
						} 
                    }

                    /// <summary>
                    /// Turns ASSOCIATION rows that match the filter into ConceptRelationship
                    /// objects. An empty match gives an empty list with capacity 0. Each failed
                    /// read of a required column throws a plain exception naming the part, and the
                    /// calling lookup reports it as UnexpectedError.
                    /// </summary>
                    private ListOfConceptRelationship getRelations(DTO.ConceptDescription.ASSOCIATIONDataTable dt, string filter)  
                    {
                            DataView dv = new DataView(dt, filter, null, DataViewRowState.CurrentRows);
                            if (dv.Count <= 0)
                                return new ListOfConceptRelationship(0);
                            ListOfConceptRelationship list = new ListOfConceptRelationship();
                            foreach (DataRowView drv in dv)
                            {
                                DTO.ConceptDescription.ASSOCIATIONRow dta = (DTO.ConceptDescription.ASSOCIATIONRow)drv.Row;
                                ConceptRelationship relation = new ConceptRelationship();
                                try
                                {
                                    relation.Relationship_code = dta.ASSOCIATION;
                                }
                                catch
                                {
                                    throw new Exception("association with null value");
                                }

                                try
                                {
                                    ConceptId conceptSource =new ConceptId();
                                    conceptSource.CodeSystem_id = dta.SOURCE_CODE_SYSTEM_ID;
                                    conceptSource.Concept_code = dta.SOURCE_CONCEPT_CODE; 
                                    relation.SourceConcept_id = conceptSource;
                                }
                                catch
                                {
                                    throw new Exception("source concept with null values");
                                }

                                try
                                {
                                    ConceptId conceptTarger = new ConceptId();
                                    conceptTarger.CodeSystem_id = dta.TARGET_CODE_SYSTEM_ID;
                                    conceptTarger.Concept_code = dta.TARGET_CONCEPT_CODE; 
                                    relation.TargetConcept_id = conceptTarger;
                                }
                                catch
                                {
                                    throw new Exception("target concept with null values");
                                }
                                // Qualifiers come from child rows of the QUALIFIER_ASSOCIATION
                                // relation and are set only when at least one child row exists.
                                DataRow[] qs = dta.GetChildRows("QUALIFIER_ASSOCIATION");

                                if ((qs != null) && (qs.Length > 0))
                                {
                                   relation.RelationQualifiers = new ListOfString( Utils.Utils.RowsToArray<string>(qs, "QUALIFIER"));
                                }
                                list.Add(relation);
                            }
                            return list;
                        }

                    /// <summary>
                    /// Fields are written in a fixed order that DeserializeContext must read back
                    /// exactly: code system, concept, two flags, the Int32 level, relationship,
                    /// language and key. Reordering either method breaks contexts already handed to
                    /// clients.
                    /// </summary>
                    private static byte[] SerializeContext(string codeSystemId, string conceptCode, bool directRelationsOnly, bool sourceToTarget, int startLevel, string relationship, string languageCode, string multiAttributesKey)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        using (BinaryWriter writer = new BinaryWriter(ms))
                        {
                            WriteNullableString(writer, codeSystemId);
                            WriteNullableString(writer, conceptCode);
                            writer.Write(directRelationsOnly);
                            writer.Write(sourceToTarget);
                            writer.Write(startLevel);
                            WriteNullableString(writer, relationship);
                            WriteNullableString(writer, languageCode);
                            WriteNullableString(writer, multiAttributesKey);
                            writer.Flush();
                            return ms.ToArray();
                        }
                    }

                    /// <summary>
                    /// Reads fields in the same order SerializeContext wrote them. Too few bytes
                    /// make a BinaryReader read throw, and expandCodeExpansionContext reports that
                    /// as InvalidExpansionContext.
                    /// </summary>
                    private static Context DeserializeContext(byte[] data)
                    {
                        using (MemoryStream ms = new MemoryStream(data))
                        using (BinaryReader reader = new BinaryReader(ms))
                        {
                            string codeSystemId = ReadNullableString(reader);
                            string conceptCode = ReadNullableString(reader);
                            bool directRelationsOnly = reader.ReadBoolean();
                            bool sourceToTarget = reader.ReadBoolean();
                            int startLevel = reader.ReadInt32();
                            string relationship = ReadNullableString(reader);
                            string languageCode = ReadNullableString(reader);
                            string multiAttributesKey = ReadNullableString(reader);
                            return new Context(codeSystemId, conceptCode, directRelationsOnly, sourceToTarget, startLevel, relationship, languageCode, multiAttributesKey);
                        }
                    }

                    /// <summary>
                    /// Writes a presence flag before the value so that null and "" stay distinct.
                    /// null takes one byte. "ab" takes four: the flag, a one-byte length prefix and
                    /// two UTF-8 bytes.
                    /// </summary>
                    private static void WriteNullableString(BinaryWriter writer, string value)
                    {
                        writer.Write(value != null);
                        if (value != null)
                            writer.Write(value);
                    }

                    /// <summary>
                    /// Reads the flag written by WriteNullableString and returns null when it is
                    /// false. Otherwise it reads the length-prefixed string.
                    /// </summary>
                    private static string ReadNullableString(BinaryReader reader)
                    {
                        return reader.ReadBoolean() ? reader.ReadString() : null;
                    }


                    #endregion
                    
                }


                
            }
