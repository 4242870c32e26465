/*
 * Declares the enumerations shared across the installer and its core objects: country codes,
 * dialog suppression modes, target environments, update outcomes, log entry kinds, banned-process
 * handling, source types, registry actions, client machine state flags and patch stages. Every
 * value is either assigned explicitly or follows implicit numbering, so each member has a fixed
 * integer.
 */
using System;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace Sage.Install.Sparrow
{
    internal enum COUNTRY_CODE
    {
        en_aus = 1,
        en_can = 2,
        en_us = 3
    }
    public enum DIALOG_MODE
    {
        show_all_dialogs = 0x0,
        suppress_all_dialogs = 0x1,
        suppress_all_user_input_dialogs = 0x2
    }
    /// <summary>
    /// These values carry no Flags attribute, so each one is a single choice, and 0 is not a named
    /// member, so an unassigned field of this type matches none of them.
    /// </summary>
    public enum TARGET_ENVIRONMENT
    {
        ALL_ENVIRONMENTS = 0x1,
        SERVER_ONLY = 0x2,
        WORKSTATION_ONLY = 0x3
    }
	public enum UPDATE_STATUS
	{
		unknown = 0,
		update_succeeded = 1,
		update_failed = 2,
		requirements_met = 3,
		requirements_failed = 4,
		rollback_required = 5,
		no_products_installed = 6,
        update_not_needed = 7,
        update_cancelled = 8
	}
}
namespace Sage.Install.Sparrow.CoreObjects
{
    [Serializable()]
    public enum ENTRY_TYPE
    {
        STANDARD_MESSAGE = 0x0,
        GENERAL_ERROR = 0x1,
        GENERAL_EXCEPTION = 0x2,
        FATAL_ERROR = 0x3,
        FATAL_EXCEPTION = 0x4
    }
    /// <summary>
    /// The members take implicit values RETRY = 0, ABORT = 1 and LOG_ONLY = 2, so RETRY is the
    /// default.
    /// </summary>
    [Serializable()]
    public enum BANNED_PROC_HANDLING
    {
        RETRY,
        ABORT,
        LOG_ONLY
    }
    [Serializable()]
    public enum PF_SOURCE_TYPE
    {
        EMBEDDED = 0x1,
        LOCAL = 0x2,
        NETWORK = 0x3
    }
}
namespace Sage.Install.Sparrow.CoreObjects
{
    public enum REGISTRY_ACTION
    {
        create_key = 0x1,
        delete_key = 0x2,
        create_value = 0x3,
        delete_value = 0x4,
        set_data = 0x5,
        get_data = 0x6,
        do_nothing = 0x7
    }
}
namespace Sage.Install.Sparrow
{
    /// <summary>
    /// Each member above zero is a separate bit, so states combine with bitwise OR; for example,
    /// file_is_missing | file_is_not_up_to_date gives 0x84, and is_undefined (0) means no bits are
    /// set.
    /// </summary>
    [Flags()]
    internal enum CLIENT_MACHINE_STATE
    {
        is_undefined = 0x0,
        file_is_too_old = 0x1,
        file_is_too_new = 0x2,
        file_is_missing = 0x4,
        file_meets_min_ver = 0x8,
        file_meets_max_ver = 0x10,
        file_meets_ver_requirement = 0x20,
        file_is_up_to_date = 0x40,
        file_is_not_up_to_date = 0x80,
        pm_product_version_failure = 0x100,
        machine_invalid_configuration = 0x200
    }
    /// <summary>
    /// The stages are numbered consecutively from 0 to 20 in declaration order, so a numeric
    /// comparison between two stages shows which one is listed first.
    /// </summary>
    internal enum PATCH_STAGE
    {
        INITIALIZING = 0x0,
        CHECKING_REQUIREMENTS = 0x1,
        BANNED_SERVICES = 0x2,
        CHECKING_FOR_LOCKED_FILES = 0x3,
        POPULATE_UPDATES_FOLDER = 0x4,
        BACKINGUP_FILES = 0x5,
        STOPPING_SERVICES = 0x6,
        UNINSTALL_SERVICES = 0x7,
        APPLYING_REGISTRY_ACTIONS = 0x8,
        DEPLOYING_FILES = 0x9,
        REGISTER_COM_FILES = 0xa,
        INSTALL_GAC_FILES = 0xb,
        REGISTER_ASSEMBLY_FILES = 0xc,
        TRANSFER_SCREENFILE_ACTIVATION = 0xd,
        INSTALLING_SERVICES = 0xe,
        STARTING_SERVICES = 0xf,
        UPDATING_DICTIONARIES = 0x10,
        UPDATING_PRODUCTMANIFEST = 17,
        WRITING_MANIFESTTXT = 18,
        LAUNCHING_EXTERNAL_ACTIONS = 19,
        ROLLING_BACK = 20
    }
}
