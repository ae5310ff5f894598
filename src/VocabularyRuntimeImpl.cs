/*
 * Answers vocabulary runtime queries as a WCF service: code system details, the list of supported
 * code systems, concept validity, designations, whether two codes are related, and fixed service
 * identity values. Each query method fills a one-row parameter table, passes it to
 * CodingSystemsDAL.GetData, checks how many rows came back, and turns the row's ERROR_CODE into a
 * typed FaultException before copying columns into a DTO. Every method wraps its body in IWTrace
 * entry and exit calls inside try/finally, so the exit is traced on return and on throw alike.
 * getSupportedCodeSystems hands its work to Worker.DoWork, naming getSupportedCodeSystemsHelper by
 * string, and turns a TimeoutException into a TimeoutError fault.
 */
using System;
using System.Linq;
using System.ServiceModel;
using MinoTia.EVS.CTSVAPI;
using MinoTia.EVS.CTSVAPI.DTO;
using MinoTia.EVS.DAL;
using MinoTia.EVS.CTSService.Utils;
using System.Data.SqlClient;
using MinoTia.Tracing;
using System.Reflection;

          
namespace MinoTia.EVS.CTSService
{
    /// <summary>
    /// One instance serves a whole session and may run calls concurrently. The class keeps no
    /// fields, so calls share no state. Exception details are not sent to clients inside faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession,
            ConcurrencyMode = ConcurrencyMode.Multiple,
            IncludeExceptionDetailInFaults = false)]
    public class VocabularyRuntimeImpl: RuntimeOperations
    {

        /// <summary>
        /// Builds the filter parameters and queries the code system list, passing timeout to the
        /// data layer. The parameter order is (sizeLimit, timeout), the reverse of the public
        /// methods, and getSupportedCodeSystemsHelper swaps its arguments to match.
        /// </summary>
        private CodeSystemFiltr fillSupportedCodeSystems(int sizeLimit, int timeout)
        {
            // The start time is taken before tracing so that the exit trace in the finally block
            // gets both the end time and this start time.
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                //--------------------------------------
                CodeSystemFiltrPar p = new CodeSystemFiltrPar();
                // The single parameter row carries only the size limit; the other two filter
                // columns are left null.
                p.PARAMETERS.AddPARAMETERSRow(sizeLimit, null, null);
                //--------------------------------------
                return CodingSystemsDAL.GetData(p,timeout);

            }
            finally
            {
                // Runs whether the query returns or throws, so every traced entry has a matching
                // exit.
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }


        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.lookupCodeSystemInfo"/>
        public CodeSystemInfo lookupCodeSystemInfo(string codeSystem_id, string codeSystem_name)
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                //---------------------
                if (codeSystem_id == null) codeSystem_id = "";
                if (codeSystem_name == null) codeSystem_name = "";
            

                // The call is rejected only when both values are blank; a blank id with a name, or
                // the reverse, is still sent to the database.
                if (codeSystem_name.Trim() == "" &&
                    codeSystem_id.Trim() == "")
                {
                    UnknownCodeSystem ex = new UnknownCodeSystem();
                    // The raw id is reported, untrimmed, so an id of "  " appears in the fault as
                    // "  ".
                    ex.CodeSystem_id = codeSystem_id;
                    throw new FaultException<UnknownCodeSystem>(ex);
                }



                //-------------------------
                CodeSystemPar p = new CodeSystemPar();
                p.PARAMETERS.AddPARAMETERSRow(codeSystem_id, codeSystem_name);

                CodeSystem r;

                try
                {
                    // Any failure in the data layer, SQL errors included, is replaced by a bare
                    // UnexpectedError, so no database detail reaches the client.
                    r = CodingSystemsDAL.GetData(p);
                }
                catch
                {
                    throw new FaultException<UnexpectedError>(new UnexpectedError());
                }

                CodeSystemInfo info = new CodeSystemInfo();
                // Exactly one CODE_SYSTEM row is required; zero rows or several rows both become
                // UnexpectedError.
                if (r.CODE_SYSTEM.Count != 1)
                {
                    throw new FaultException<UnexpectedError>(new UnexpectedError());
                }

                CodeSystem.CODE_SYSTEMRow csr = r.CODE_SYSTEM[0];
                // ERROR_CODE 0 means success, 1 means the name and id do not belong together, 2
                // means the code system is unknown. Any other value throws a plain Exception,
                // which is not a FaultException, so with exception details switched off the client
                // sees only a generic fault.
                switch (csr.ERROR_CODE)
                {
                    case 0:
                        break;

                    case 1:
                        ////***** not coherent codeSystem_name and _id
                        CodeSystemNameIdMismatch er1 = new CodeSystemNameIdMismatch();
                        er1.CodeSystem_id = codeSystem_id;
                        er1.CodeSystem_name = codeSystem_name;
                        throw new FaultException<CodeSystemNameIdMismatch>(er1);

                    case 2:
                        ////***** unknown UnknownCodeSystem
                        UnknownCodeSystem er2 = new UnknownCodeSystem();
                        er2.CodeSystem_id = codeSystem_id;
                        throw new FaultException<UnknownCodeSystem>(er2);

                    default:
                        throw new Exception("unexpected error code");
                }


                // The version object is attached to info first and filled afterwards; info holds a
                // reference to it, so the later assignments still show up in the result.
                CodeSystemIdAndVersions info_csi = new CodeSystemIdAndVersions();
                info.CodeSystem = info_csi;
                info_csi.CodeSystem_id = csr.CODE_SYSTEM_ID;
                info_csi.CodeSystem_name = csr.CODE_SYSTEM_NAME;
                info_csi.Copyright = csr.COPYRIGHT;
                // The version list has at most one entry: a null REPRESENTS_VERSION gives an empty
                // list, otherwise a list holding that single string.
                info_csi.CodeSystem_versions = new ListOfString(csr.IsREPRESENTS_VERSIONNull() ? new string[0] : new string[]{csr.REPRESENTS_VERSION});
                //-------------------------

                info.FullName = csr.FULL_NAME;
                // Each child table is reduced to an array of its CODE column values, so an empty
                // table gives an empty list.
                info.SupportedLanguages = new ListOfString(Utils.Utils.TableToArray<string>(r.LANGUAGE, r.LANGUAGE.CODEColumn.ColumnName));
                info.SupportedRelations = new ListOfString(Utils.Utils.TableToArray<string>(r.RELATION, r.RELATION.CODEColumn.ColumnName));
                info.SupportedProperties = new ListOfString(Utils.Utils.TableToArray<string>(r.PROPERTY, r.PROPERTY.CODEColumn.ColumnName));
                info.SupportedMimeTypes = new ListOfString(Utils.Utils.TableToArray<string>(r.MYME_TYPE, r.MYME_TYPE.CODEColumn.ColumnName));
                info.SupportedRelationQualifiers = new ListOfString(Utils.Utils.TableToArray<string>(r.RELATION_QUALIFIER, r.RELATION_QUALIFIER.CODEColumn.ColumnName));


                return info;
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }

        }


        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.getSupportedCodeSystems"/>
        public CodeSystemIdAndVersions[] getSupportedCodeSystems(int timeout, int sizeLimit)
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                // The string and the argument array match getSupportedCodeSystemsHelper's name and
                // its (timeout, sizeLimit) parameter order; the result is cast back to the
                // helper's return type.
                return (CodeSystemIdAndVersions[])Worker.DoWork(this, typeof(VocabularyRuntimeImpl),
                  "getSupportedCodeSystemsHelper",
                  new object[] { timeout, sizeLimit });

            }
            catch (TimeoutException)
            {
                // Only a TimeoutException raised around the work is turned into a TimeoutError
                // fault here; any other exception passes through unchanged.
                throw new FaultException<TimeoutError>(new TimeoutError());
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }

        /// <summary>
        /// Performs the actual listing for getSupportedCodeSystems and is public so that it can be
        /// named by string in the Worker call. Each CODE_SYSTEM_FILTR row becomes one
        /// CodeSystemIdAndVersions in the same order.
        /// </summary>
        public CodeSystemIdAndVersions[] getSupportedCodeSystemsHelper(int timeout, int sizeLimit)
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                //------------------------


                CodeSystemFiltr r = fillSupportedCodeSystems(sizeLimit, timeout);
                // The array is sized from the row count, so a query with no rows returns an empty
                // array rather than null.
                CodeSystemIdAndVersions[] csivs = new CodeSystemIdAndVersions[r.CODE_SYSTEM_FILTR.Count];
                for (int i = 0; i < r.CODE_SYSTEM_FILTR.Count; ++i)
                {
                    CodeSystemFiltr.CODE_SYSTEM_FILTRRow csr = r.CODE_SYSTEM_FILTR[i];
                    csivs[i] = new CodeSystemIdAndVersions();
                    csivs[i].CodeSystem_id = csr.CODE_SYSTEM_ID;
                    csivs[i].CodeSystem_name = csr.CODE_SYSTEM_NAME;
                    csivs[i].Copyright = csr.IsCOPYRIGHTNull() ? "" : csr.COPYRIGHT;
                    csivs[i].CodeSystem_versions = new ListOfString(csr.IsREPRESENTS_VERSIONNull() ? new string[0] : new string[] { csr.REPRESENTS_VERSION });


                }


                //------------------------

                return csivs;
            }
            catch (SqlException ex)
            {
                // Class 11 with Number -2 is treated as the command timeout and reported as
                // TimeoutError. Any other SqlException is rethrown unchanged and is not wrapped by
                // the catch below.
                if ((ex.Class == 11) && (ex.Number == -2))
                    throw new FaultException<TimeoutError>(new TimeoutError());
                else
                    throw;
            }
            catch
            {
                // Every failure that is not a SqlException ends up here, for example reading a
                // null column through a typed row accessor. It is reported with this fixed cause
                // text whatever the real cause was.
                UnexpectedError er = new UnexpectedError();
                er.Possible_cause = "expected non  null values, obtained nulls";
                throw new FaultException<UnexpectedError>(er);
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }


        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.isConceptIdValid"/>
        public bool isConceptIdValid(ConceptId concept_id, bool activeConceptsOnly)
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                //------------------------
                ConceptCodeValidPar p = new ConceptCodeValidPar();

                // A null concept, or a concept with no code system id, is rejected as an unknown
                // code system with no id filled in. A null Concept_code is not checked here and is
                // passed on to the database.
                if (concept_id == null || concept_id.CodeSystem_id == null)
                {
                    throw new FaultException<UnknownCodeSystem>(new UnknownCodeSystem());
                }

                // The row takes its columns in the order concept code, code system id, active-only
                // flag.
                p.PARAMETERS.AddPARAMETERSRow(concept_id.Concept_code, concept_id.CodeSystem_id, activeConceptsOnly);


                ConceptCodeValid r;

                try
                {
                    r = CodingSystemsDAL.GetData(p);
                }
                catch
                {
                    throw new FaultException<UnexpectedError>(new UnexpectedError());
                }

                // An empty result is an error; when several rows come back, only the first is
                // read.
                if (r.CONCEPT_CODE_VALID.Count == 0)
                {
                    throw new FaultException<UnexpectedError>(new UnexpectedError());
                }

                // Only ERROR_CODE 2 is mapped to a fault. Every other code, unknown values
                // included, falls through and IS_VALID is returned.
                if (r.CONCEPT_CODE_VALID[0].ERROR_CODE == 2)
                {
                    UnknownCodeSystem ex = new UnknownCodeSystem();
                    ex.CodeSystem_id = concept_id.CodeSystem_id;
                    throw new FaultException<UnknownCodeSystem>(ex);
                }
                else
                {
                    try
                    {
                        // Reading IS_VALID through the typed row throws when the column is null,
                        // and that case becomes UnexpectedError.
                        return r.CONCEPT_CODE_VALID[0].IS_VALID;
                    }
                    catch
                    {
                        throw new FaultException<UnexpectedError>(new UnexpectedError());
                    }
                }
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }

        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.lookupDesignation"/>
        public StringAndLanguage lookupDesignation(ConceptId concept_id, string language_code)
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                //------------------------
                if (concept_id == null)
                {
                    // A null concept gets a fault with no concept code, because there is none to
                    // report.
                    UnknownConceptCode ecp = new UnknownConceptCode();
                    throw new FaultException<UnknownConceptCode>(ecp);//fault code 4
                }

                //------------------------
                DesignationPar p = new DesignationPar();
                // language_code is passed through as given, including null; the database reports
                // an unknown language through error code 3.
                p.PARAMETERS.AddPARAMETERSRow(concept_id.Concept_code, concept_id.CodeSystem_id, language_code);

                Designation r;

                try
                {
                    r = CodingSystemsDAL.GetData(p);
                }
                catch
                {
                    throw new FaultException<UnexpectedError>(new UnexpectedError());
                }

                // At least one row is required; only the first row is used.
                if (r.DESIGNATION.Count == 0)
                {
                    throw new FaultException<UnexpectedError>(new UnexpectedError());
                    //----------------------------

                }

                // Error codes are mapped as follows: 0 success, 2 unknown code system, 3 unknown
                // language, 4 unknown concept, 5 no designation in that language. Any other value
                // throws a plain Exception that the client sees only as a generic fault.
                switch (r.DESIGNATION[0].ERROR_CODE)
                {
                    case 0:
                        break;//no error

                    case 2:
                        //---------------------
                        UnknownCodeSystem ex2 = new UnknownCodeSystem();
                        ex2.CodeSystem_id = concept_id.CodeSystem_id;
                        throw new FaultException<UnknownCodeSystem>(ex2);
                        

                    case 5:
                        NoApplicableDesignationFound ex3 = new NoApplicableDesignationFound();
                        ex3.Language_code = language_code;
                        ex3.Concept_id = concept_id;
                        throw new FaultException<NoApplicableDesignationFound>(ex3);

                    case 3:

                        UnknownLanguageCode ex4 = new UnknownLanguageCode();
                        ex4.Language_code = language_code;
                        throw new FaultException<UnknownLanguageCode>(ex4);


                    case 4:
                        //---------------------
                        UnknownConceptCode ex5 = new UnknownConceptCode();
                        ex5.Concept_code = concept_id.Concept_code;
                        throw new FaultException<UnknownConceptCode>(ex5);
                        

                    default:
                        throw new Exception("unexpected error code");

                }
                //----------------------------

                try
                {
                    //-------
                    
                    StringAndLanguage r1 = new StringAndLanguage();
                    r1.Language_code = r.DESIGNATION[0].LANGUAGE_CODE;
                    // A null TEXT becomes an empty string. A null LANGUAGE_CODE throws on access
                    // and is caught below as UnexpectedError.
                    r1.Text = r.DESIGNATION[0].IsTEXTNull() ? "" : r.DESIGNATION[0].TEXT;
                    
                    return r1;


                }
                catch
                {
                    throw new FaultException<UnexpectedError>(new UnexpectedError());
                }
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }

        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.areCodesRelated"/>
        public bool areCodesRelated(string codeSystem_id, string source_code, string target_code, string relationship_code,
                   string[] relationQualifiers, bool directRelationsOnly)
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                RelatedConceptsPar p = new RelatedConceptsPar();
                // Qualifiers are sent as one comma-joined string together with their count. For
                // example, ["a","b","c"] gives "a,b,c" and 3, while null or an empty array gives
                // "" and 0.
                string qlList = "";
                int qlNum = 0;
                if (relationQualifiers != null && relationQualifiers.Length > 0)
                {
                    qlNum = relationQualifiers.Length;
                    qlList = relationQualifiers[0];
                    for (int i = 1; i < relationQualifiers.Length; ++i)
                    {
                        qlList = qlList + "," + relationQualifiers[i];
                    }
                }

                // The column order is code system id, source code, target code, relationship code,
                // qualifier list, qualifier count, direct-only flag.
                p.PARAMETERS.AddPARAMETERSRow(
                    codeSystem_id,
                    source_code,
                    target_code,
                    relationship_code,
                    qlList, qlNum,
                    directRelationsOnly);

                RelatedConcepts r;

                try
                {
                    r = CodingSystemsDAL.GetData(p);
                }
                catch
                {
                    throw new FaultException<UnexpectedError>(new UnexpectedError());
                }

                // Exactly one result row is required; zero rows or several rows become
                // UnexpectedError with a cause text.
                if (r.RELATED_CONCEPTS.Count != 1)
                {
                    throw NewUnexpectedError("No result from database");
                    //----------------------------
                }

                RelatedConcepts.RELATED_CONCEPTSRow r1 = r.RELATED_CONCEPTS[0];

                switch (r1.ERROR_CODE)
                {
                    case 0:
                        break;//no error                    

                    case 2:
                        //---------------------
                        UnknownCodeSystem ex2 = new UnknownCodeSystem();
                        ex2.CodeSystem_id = codeSystem_id;
                        throw new FaultException<UnknownCodeSystem>(ex2);


                    case 6:
                        //---------------------
                        UnknownRelationQualifier ex6 = new UnknownRelationQualifier();
                        // ERROR_INFO is a 1-based index into relationQualifiers and must lie
                        // between 1 and qlNum, otherwise UnexpectedError is thrown. For example,
                        // ERROR_INFO 2 with ["a","b","c"] reports "b". With no qualifiers qlNum is
                        // 0, so every value fails this check.
                        if (r1.IsERROR_INFONull() || r1.ERROR_INFO > qlNum || r1.ERROR_INFO < 1) throw new FaultException<UnexpectedError>(new UnexpectedError());
                        ex6.RelationQualifier_code = relationQualifiers[r1.ERROR_INFO-1];
                        throw new FaultException<UnknownRelationQualifier>(ex6);
 
                    case 7:
                        //---------------------
                        UnknownRelationshipCode ex7 = new UnknownRelationshipCode();
                        ex7.Relationship_code = relationship_code;
                        // The second argument sets the fault's reason text.
                        throw new FaultException<UnknownRelationshipCode>(ex7,"aad");
                        
 
                    case 4:
                        UnknownConceptCode ecp = new UnknownConceptCode();
                        // ERROR_INFO must be 0, 1 or 2. A value of 0 blames source_code, while 1
                        // or 2 blames target_code.
                        if (r1.IsERROR_INFONull() || r1.ERROR_INFO < 0 || r1.ERROR_INFO > 2)
                            throw NewUnexpectedError("unknown error code");
                        ecp.Concept_code = (r1.ERROR_INFO > 0) ? target_code : source_code;
                        throw new FaultException<UnknownConceptCode>(ecp);
                    

                    default:
                        // Every other code, for example 1, 3 or 5, is reported with the numeric
                        // code in the cause text.
                        throw NewUnexpectedError("unexpected error code : " + r1.ERROR_CODE);
                }

                try
                {
                    // A null ARE_RELATED throws when read through the typed row and is reported as
                    // UnexpectedError.
                    return r1.ARE_RELATED;
                }
                catch
                {
                    throw NewUnexpectedError("unexpected relatated result");
                }

                
                                
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }


        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.getServiceName"/>
       public string getServiceName()
       {
           DateTime startTime = DateTime.UtcNow;
           if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
           try
           {
               // A fixed name, independent of any request or configuration.
               return "CTS Service - minotia";
           }
           finally
           {
               if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
           }
        }


        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.getServiceVersion"/>
        public string getServiceVersion()
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                // Returns the API version constant, not the CTS version returned by getCTSVersion.
                return VAPI_CONSTS.CURRENT_VERSION;
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }

        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.getCTSVersion"/>
        public CTSVersionId getCTSVersion()
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                // The CTS version is fixed at major 0, minor 1.
                CTSVersionId r = new CTSVersionId();
                r.Major = 0;
                r.Minor = 1;
                return r;
            }
            catch
            {
                throw new FaultException<UnexpectedError>(new UnexpectedError());
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }


        /// <summary cref="MinoTia.EVS.CTSVAPI.RuntimeOperations.getServiceDescription"/>
        public string getServiceDescription()
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                // A fixed placeholder text.
                return "service Description";
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }

        /// <summary>
        /// Builds an UnexpectedError fault that carries a cause text and returns it rather than
        /// throwing it, so callers write "throw NewUnexpectedError(...)". The throw therefore
        /// happens in the caller's method.
        /// </summary>
        private FaultException<UnexpectedError> NewUnexpectedError(string cause)
        {
            DateTime startTime = DateTime.UtcNow;
            if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
            try
            {
                UnexpectedError er = new UnexpectedError();
                er.Possible_cause = cause;
                return new FaultException<UnexpectedError>(er);
            }
            finally
            {
                if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
            }
        }
    }
}
