#!/usr/bin/env bash
# Prepares the DdiHost sample: the SQLite database of the engine stand-in's project (sales.xml), and the
# configuration SALES of the report-project driver (069) in its INI (its staging database: the
# connection Staging of DdiHost.exe.config, SQLite's main), in the program-data folder the
# library reads (CommonApplicationData/Northbridge Analytics/RENRINO; /usr/share under Mono); and the
# configuration MODEL of the builder-model driver (107) in its INI: model.xml over the data source SalesDb.
set -eu
cd "$(dirname "$0")"
rm -f sales.db && sqlite3 sales.db < sales.sql
dir="/usr/share/Northbridge Analytics/RENRINO"
mkdir -p "$dir"
printf '[SALES]\nProjects=SALES|%s/sales.xml\nCachingFeatures=Zero\nSqlServerDDI=Staging\nStagingDatabase=main\nDisableAutomaticImpersonationAccordingToCurrentUser=1\n' "$PWD" > "$dir/ddiRENRINOBuilder.ini"
printf '[MODEL]\nBuilderModelFile=%s/model.xml\nDatasource=SalesDb\n' "$PWD" > "$dir/ddiBuilderModel.ini"
