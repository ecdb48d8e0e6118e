namespace EvdaNor.Properties {
    /// <summary>
    ///   Une classe de ressource fortement typée, destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder.
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EvdaNor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap mmc_actions_small {
            get {
                object obj = ResourceManager.GetObject("mmc_actions_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_actiontemplates_small {
            get {
                object obj = ResourceManager.GetObject("mmc_actiontemplates_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_agent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_agent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_agents_small {
            get {
                object obj = ResourceManager.GetObject("mmc_agents_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_aggregateaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_aggregateaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_agregateaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_agregateaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_alertonthresholdaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_alertonthresholdaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_backup_manual_small {
            get {
                object obj = ResourceManager.GetObject("mmc_backup_manual_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_backup_migration_small {
            get {
                object obj = ResourceManager.GetObject("mmc_backup_migration_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_backup_small {
            get {
                object obj = ResourceManager.GetObject("mmc_backup_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_backup_wizard_small {
            get {
                object obj = ResourceManager.GetObject("mmc_backup_wizard_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_comaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_comaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_comagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_comagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_cominitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_cominitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_correlateandalertaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_correlateandalertaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_correlationspace_small {
            get {
                object obj = ResourceManager.GetObject("mmc_correlationspace_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_customaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_customaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_custominit_small {
            get {
                object obj = ResourceManager.GetObject("mmc_custominit_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_dbcnxinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_dbcnxinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_defaultaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_defaultaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_defaultinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_defaultinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_dictionary_small {
            get {
                object obj = ResourceManager.GetObject("mmc_dictionary_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_dsn_small {
            get {
                object obj = ResourceManager.GetObject("mmc_dsn_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_dsns_small {
            get {
                object obj = ResourceManager.GetObject("mmc_dsns_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_erroragent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_erroragent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_execprocaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_execprocaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_execsqlaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_execsqlaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_executeprocaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_executeprocaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_executesqlaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_executesqlaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_export_small {
            get {
                object obj = ResourceManager.GetObject("mmc_export_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_fields_small {
            get {
                object obj = ResourceManager.GetObject("mmc_fields_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_filter_small {
            get {
                object obj = ResourceManager.GetObject("mmc_filter_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_filters_small {
            get {
                object obj = ResourceManager.GetObject("mmc_filters_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_flatfileagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_flatfileagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_frequency_small {
            get {
                object obj = ResourceManager.GetObject("mmc_frequency_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_generatedashboard_small {
            get {
                object obj = ResourceManager.GetObject("mmc_generatedashboard_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_generategenericdashboard_small {
            get {
                object obj = ResourceManager.GetObject("mmc_generategenericdashboard_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_globalfunctions_small {
            get {
                object obj = ResourceManager.GetObject("mmc_globalfunctions_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_gotoaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_gotoaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_initialisations_small {
            get {
                object obj = ResourceManager.GetObject("mmc_initialisations_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_initialisationtemplates_small {
            get {
                object obj = ResourceManager.GetObject("mmc_initialisationtemplates_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_insertaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_insertaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_insertaction_v2_small {
            get {
                object obj = ResourceManager.GetObject("mmc_insertaction_v2_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_internalwritewinlogaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_internalwritewinlogaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_ip2countryinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_ip2countryinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_killaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_killaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_ldapinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_ldapinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_leaagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_leaagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_leaagentserver_small {
            get {
                object obj = ResourceManager.GetObject("mmc_leaagentserver_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_leaagentservers_small {
            get {
                object obj = ResourceManager.GetObject("mmc_leaagentservers_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_logstorage_small {
            get {
                object obj = ResourceManager.GetObject("mmc_logstorage_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_logvault_small {
            get {
                object obj = ResourceManager.GetObject("mmc_logvault_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_logvaultbrowse_small {
            get {
                object obj = ResourceManager.GetObject("mmc_logvaultbrowse_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_mailaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_mailaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_mailserverinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_mailserverinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_nextgroupaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_nextgroupaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_oneactiontemplate_small {
            get {
                object obj = ResourceManager.GetObject("mmc_oneactiontemplate_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_oneinitialisationtemplate_small {
            get {
                object obj = ResourceManager.GetObject("mmc_oneinitialisationtemplate_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_aggregation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_aggregation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_arkoon_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_arkoon_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_bluecoat_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_bluecoat_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_checkpoint_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_checkpoint_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_clavister_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_clavister_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_clf_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_clf_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_denyall_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_denyall_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_engine_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_engine_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_esafe_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_esafe_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_exchange_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_exchange_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_f5_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_f5_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_f5webaccelerator_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_f5webaccelerator_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_firewall_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_firewall_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_fortinet_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_fortinet_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_ips_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_ips_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_ironport_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_ironport_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_iss_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_iss_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_issproventia_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_issproventia_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_lea_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_lea_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_mcafee_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_mcafee_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_mimesweeper_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_mimesweeper_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_netapp_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_netapp_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_netasq_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_netasq_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_netfilter_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_netfilter_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_netscreen_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_netscreen_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_novell_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_novell_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_olfeo_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_olfeo_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_pingagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_pingagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_pix_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_pix_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_postfix_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_postfix_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_proxy_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_proxy_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_radius_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_radius_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_radware_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_radware_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_raptor_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_raptor_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_sendmail_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_sendmail_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_snort_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_snort_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_sonicwall_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_sonicwall_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_squid_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_squid_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_stonegate_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_stonegate_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_sweeper_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_sweeper_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_syslogagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_syslogagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_trend_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_trend_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_w3cextended_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_w3cextended_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_watchguard_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_watchguard_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_website_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_website_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_welf_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_welf_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onelogtype_wmi_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onelogtype_wmi_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_oneprofile_small {
            get {
                object obj = ResourceManager.GetObject("mmc_oneprofile_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_onetypeoflogissproventia_small {
            get {
                object obj = ResourceManager.GetObject("mmc_onetypeoflogissproventia_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_operators_small {
            get {
                object obj = ResourceManager.GetObject("mmc_operators_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_packserver_small {
            get {
                object obj = ResourceManager.GetObject("mmc_packserver_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_perfmon_small {
            get {
                object obj = ResourceManager.GetObject("mmc_perfmon_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_pingagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_pingagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_privateaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_privateaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_profilemanager_small {
            get {
                object obj = ResourceManager.GetObject("mmc_profilemanager_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_radius_small {
            get {
                object obj = ResourceManager.GetObject("mmc_radius_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_radiusagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_radiusagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_rcachesqlinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_rcachesqlinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_rcachexmlinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_rcachexmlinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_rdnsinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_rdnsinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_rfitinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_rfitinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_rfsendtoaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_rfsendtoaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_rule_small {
            get {
                object obj = ResourceManager.GetObject("mmc_rule_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_rulegroup_small {
            get {
                object obj = ResourceManager.GetObject("mmc_rulegroup_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_rules_small {
            get {
                object obj = ResourceManager.GetObject("mmc_rules_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_samaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_samaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_scheduler_small {
            get {
                object obj = ResourceManager.GetObject("mmc_scheduler_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_sendpixmailaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_sendpixmailaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_sendsnmptrapaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_sendsnmptrapaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_sendsyslog_small {
            get {
                object obj = ResourceManager.GetObject("mmc_sendsyslog_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_sendtofilter_small {
            get {
                object obj = ResourceManager.GetObject("mmc_sendtofilter_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_sessions_small {
            get {
                object obj = ResourceManager.GetObject("mmc_sessions_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_settings_small {
            get {
                object obj = ResourceManager.GetObject("mmc_settings_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_setvariableaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_setvariableaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_snmpagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_snmpagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_snmptrapinitialisation_small {
            get {
                object obj = ResourceManager.GetObject("mmc_snmptrapinitialisation_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_sqlspyer_small {
            get {
                object obj = ResourceManager.GetObject("mmc_sqlspyer_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_sqlspyertrigger_small {
            get {
                object obj = ResourceManager.GetObject("mmc_sqlspyertrigger_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_stopallaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_stopallaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_stopgroupaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_stopgroupaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_storeincsvfileaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_storeincsvfileaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_syslogagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_syslogagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_task_small {
            get {
                object obj = ResourceManager.GetObject("mmc_task_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_thresholdaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_thresholdaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_top_small {
            get {
                object obj = ResourceManager.GetObject("mmc_top_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_ula_small {
            get {
                object obj = ResourceManager.GetObject("mmc_ula_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_unknown_small {
            get {
                object obj = ResourceManager.GetObject("mmc_unknown_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_updatecorrelationaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_updatecorrelationaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_updatecorrelationspace_small {
            get {
                object obj = ResourceManager.GetObject("mmc_updatecorrelationspace_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_wmiagent_small {
            get {
                object obj = ResourceManager.GetObject("mmc_wmiagent_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_wmiagentconsumer_small {
            get {
                object obj = ResourceManager.GetObject("mmc_wmiagentconsumer_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_writeinfileaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_writeinfileaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mmc_writewinlogaction_small {
            get {
                object obj = ResourceManager.GetObject("mmc_writewinlogaction_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
